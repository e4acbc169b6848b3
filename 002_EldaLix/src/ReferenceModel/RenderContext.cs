using System.Xml;

namespace ReferenceModel
{
    /// <summary>
    /// The target that style rules are rendered to: one element whose style is being computed.
    /// Rules match their selectors against <see cref="TargetElement"/> and write the declarations
    /// that apply into the value collection passed alongside.
    /// </summary>
    internal interface RenderContext
    {
        /// <summary>
        /// Gets the element that selectors are matched against; its tag name, attributes,
        /// parents and siblings decide which rules apply.
        /// </summary>
        XmlElement TargetElement { get; }
    }
}
