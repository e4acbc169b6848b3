/*
 * Defines a handler signature that receives the raising object and an ObjectsEventArgs payload for
 * the raised error.
 */
using Messages;

namespace ErrorEvents
{
    internal delegate void ErrorRaisedHandler(object sender, ObjectsEventArgs e);
}
