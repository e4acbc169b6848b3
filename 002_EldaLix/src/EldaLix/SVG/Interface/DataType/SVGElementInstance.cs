namespace EldaLix.SVG.Interface.DataType
{
    /// <summary>
    /// The instance of an element that a use element draws.
    /// </summary>
    public class SVGElementInstance
    {
        private SVGElement correspondingElement;

        /// <summary>
        /// Creates the instance of an element.
        /// </summary>
        internal SVGElementInstance(SVGElement element)
        {
            correspondingElement = element;
        }

        /// <summary>
        /// The element the instance shows.
        /// </summary>
        public SVGElement CorrespondingElement
        {
            get { return correspondingElement; }
        }
    }
}
