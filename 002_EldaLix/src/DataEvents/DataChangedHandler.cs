/*
 * Defines a handler signature that receives the raising object and a CaretUpdateEventArgs
 * describing the update.
 */
using Editing;

namespace DataEvents
{
    internal delegate void DataChangedHandler(object sender, CaretUpdateEventArgs e);
}
