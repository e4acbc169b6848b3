/*
 * Event data pairing an Operator with the IPathProvider it targets; both are fixed by the
 * constructor and exposed through read-only properties.
 */
using System;

namespace OperatorEvents
{
    using EldaLix.Forms;
    using EldaLix.SVG;
    using Drawing;

    internal class OperatorElementEventArgs : EventArgs
    {        
        private Operator _operator;
        private IPathProvider _operTarget;


        internal Operator Operator
        {
            get { return _operator; }            
        }

        internal IPathProvider TargetElement
        {
            get { return _operTarget; }            
        }

        internal OperatorElementEventArgs(Operator oper, IPathProvider element)
        {
            _operator = oper;            
            _operTarget = element;
        }
    }
}
