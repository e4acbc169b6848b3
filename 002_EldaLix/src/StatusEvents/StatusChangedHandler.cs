
/*
 * Defines a handler signature that receives the raising object and a SelectionChangedEventArgs
 * payload for status changes.
 */
namespace StatusEvents
{
    internal delegate void StatusChangedHandler(object sender, SelectionChangedEventArgs e);
}
