namespace EldaLix.Forms
{
    /// <summary>
    /// Handles the control's internal notification to its tools that a value was entered into an
    /// element.
    /// </summary>
    internal delegate void ScaleChangedHandler(object sender, global::EventArguments.ElementValueEventArgs e);
}
