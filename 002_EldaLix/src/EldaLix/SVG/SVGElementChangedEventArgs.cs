using System;
using EldaLix.SVG;

namespace EldaLix.SVG
{
 /// <summary>
 /// Provides information about a change of an element and its parents.
 /// </summary>
 public class SVGElementChangedEventArgs : System.EventArgs
 {
  /// <summary>
  /// All four fields are fixed at construction; the constructor is internal so only this assembly
  /// raises these events.
  /// </summary>
  private SVGElement element;
  
  /// <summary>
  /// Old parent, read through OldParent.
  /// </summary>
  private SVGElement parent0;
  /// <summary>
  /// New parent, read through NewParent.
  /// </summary>
  private SVGElement parent1;

  private SVGElementChangedAction action;

  /// <summary>
  /// Initializes a new instance of the SVGElementChangedEventArgs with the element, the old and new parent and the action supplied.
  /// </summary>
  internal SVGElementChangedEventArgs(SVGElement element, SVGElement oldparent, SVGElement newparent, SVGElementChangedAction action)
  {
   this.action = action;
   this.parent0 = oldparent;
   this.parent1 = newparent;
   this.element = element;
  }

  public SVGElement Element
  {
   get
   {
    return this.element;
   }
  }

  public SVGElement OldParent
  {
   get
   {
    return this.parent0;
   }
  }

  public SVGElement NewParent
  {
   get
   {
    return this.parent1;
   }
  }

  public SVGElementChangedAction Action
  {
   get
   {
    return this.action;
   }
  }

 }
}
