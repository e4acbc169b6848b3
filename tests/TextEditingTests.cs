using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using EldaLix.Forms;
using EldaLix.SVG.Text;
using TextEditor;
using Xunit;

using static EldaLix.Tests.Canvas;
using static EldaLix.Tests.Licence;

namespace EldaLix.Tests
{
    /// <summary>
    /// The text editing tests run on their own, after the other test classes: Mono's WinForms
    /// serves one window thread at a time, and the editor's caret blinks from a thread of its
    /// own.
    /// </summary>
    [CollectionDefinition("TextEditing", DisableParallelization = true)]
    public class TextEditingCollection
    {
    }

    /// <summary>
    /// The text editor of the text tool on a text element: typing, deleting and moving the caret
    /// change the element's text as a text editor does, and each change can be undone.
    /// </summary>
    [Collection("TextEditing")]
    public class TextEditingTests
    {
        private const string OneText =
            "<svg xmlns='http://www.w3.org/2000/svg' width='200' height='100'>"
            + "<text id='t' x='10' y='30' font-family='Arial' font-size='12'>Hello</text></svg>";

        /// <summary>
        /// Opens an editor on the text of a newly loaded document, as the text tool does. The
        /// control gets its window first, on this thread, as a control on a form has: the caret's
        /// blink thread repaints through it.
        /// </summary>
        private static SvgTextEditor OpenEditor(VectorControl control, out SVGTextElement text, string content = OneText)
        {
            control.CreateControl();
            control.Document.LoadXml(content);
            text = (SVGTextElement)control.Document.GetElementById("t");
            return new SvgTextEditor(text, control, new Modes.TextEditTool(control));
        }

        [Fact]
        public void TypingAndBackspaceChangeTheText()
        {
            BehindLicence(() =>
            {
                using (VectorControl control = new VectorControl())
                {
                    SVGTextElement text;
                    SvgTextEditor editor = OpenEditor(control, out text);
                    try
                    {
                        Assert.Equal(0, editor.Caret().Offset());
                        Type(control, 'A');
                        Assert.Equal("AHello", text.InnerText);
                        Assert.Equal(1, editor.Caret().Offset());

                        Assert.True(editor.TryExecuteKeyCommand(Keys.End));
                        Type(control, '!');
                        Assert.Equal("AHello!", text.InnerText);

                        Assert.True(editor.TryExecuteKeyCommand(Keys.Back));
                        Assert.True(editor.TryExecuteKeyCommand(Keys.Back));
                        Assert.Equal("AHell", text.InnerText);
                        Assert.Equal(5, editor.Caret().Offset());

                        Assert.True(editor.TryExecuteKeyCommand(Keys.Home));
                        Assert.True(editor.TryExecuteKeyCommand(Keys.Delete));
                        Assert.Equal("Hell", text.InnerText);
                    }
                    finally
                    {
                        editor.Dispose();
                    }
                }
            });
        }

        [Fact]
        public void CaretMovedPastTheEndStaysAtTheEnd()
        {
            BehindLicence(() =>
            {
                using (VectorControl control = new VectorControl())
                {
                    SVGTextElement text;
                    SvgTextEditor editor = OpenEditor(control, out text);
                    try
                    {
                        Assert.True(editor.TryExecuteKeyCommand(Keys.End));
                        Assert.Equal(5, editor.Caret().Offset());
                        Assert.True(editor.TryExecuteKeyCommand(Keys.Right));
                        Assert.True(editor.TryExecuteKeyCommand(Keys.Right));
                        Assert.Equal(5, editor.Caret().Offset());
                        Assert.Same(text.GetLayouts()[0], editor.Caret().Layout());

                        Assert.True(editor.TryExecuteKeyCommand(Keys.Home));
                        Assert.True(editor.TryExecuteKeyCommand(Keys.Left));
                        Assert.Equal(0, editor.Caret().Offset());
                        Assert.Equal("Hello", text.InnerText);
                    }
                    finally
                    {
                        editor.Dispose();
                    }
                }
            });
        }

        [Fact]
        public void ShiftSelectionIsDeletedAndEachEditIsUndone()
        {
            BehindLicence(() =>
            {
                using (VectorControl control = new VectorControl())
                {
                    SVGTextElement text;
                    SvgTextEditor editor = OpenEditor(control, out text);
                    try
                    {
                        Assert.True(editor.TryExecuteKeyCommand(Keys.Right | Keys.Shift));
                        Assert.True(editor.TryExecuteKeyCommand(Keys.Right | Keys.Shift));
                        Assert.False(editor.Selection().IsEmpty());
                        Type(control, 'J');
                        Assert.Equal("Jllo", text.InnerText);
                        Assert.True(editor.TryExecuteKeyCommand(Keys.Back));
                        Assert.Equal("llo", text.InnerText);

                        control.Document.Undo();
                        Assert.Equal("Jllo", text.InnerText);
                        control.Document.Undo();
                        Assert.Equal("Hello", text.InnerText);
                        control.Document.Redo();
                        Assert.Equal("Jllo", text.InnerText);
                    }
                    finally
                    {
                        editor.Dispose();
                    }
                }
            });
        }

        [Fact]
        public void EnterSplitsTheLineAndUndoJoinsItEvenWhenRecordingWasOff()
        {
            BehindLicence(() =>
            {
                using (VectorControl control = new VectorControl())
                {
                    SVGTextElement text;
                    // The run is a tspan: a bare text node is wrapped in tspans made under a hidden name.
                    SvgTextEditor editor = OpenEditor(control, out text, OneText.Replace(">Hello<", "><tspan>Hello</tspan><"));
                    try
                    {
                        string before = text.InnerXml;
                        Assert.True(editor.TryExecuteKeyCommand(Keys.Right));
                        Assert.True(editor.TryExecuteKeyCommand(Keys.Right));
                        control.Document.SetRecording(false);

                        Assert.True(editor.TryExecuteKeyCommand(Keys.Return));
                        Assert.Equal(2, text.ChildNodes.Count);
                        Assert.Equal("Hello", text.InnerText);
                        Assert.False(control.Document.IsRecording());

                        control.Document.Undo();
                        Assert.Equal(before, text.InnerXml);
                    }
                    finally
                    {
                        editor.Dispose();
                    }
                }
            });
        }

        [Fact]
        public void DeletingToTheEndOfATextKeepsTheTextAndOneUndoGivesItBack()
        {
            BehindLicence(() =>
            {
                foreach (string content in new[] { "<tspan>Hello</tspan> World", "Hello <tspan>World</tspan>" })
                {
                    VectorControl canvas;
                    using (Form form = Show("<svg xmlns='http://www.w3.org/2000/svg' width='400' height='300'>"
                        + "<text id='t' x='10' y='50' font-family='Arial' font-size='20'>" + content + "</text></svg>", null, out canvas))
                    {
                        string before = ById(canvas, "t").InnerXml;
                        canvas.CurrentOperator = Operator.Text;
                        Click(canvas, ToClient(canvas, 20, 45));
                        foreach (Keys key in new[] { Keys.Home, Keys.Right, Keys.Right, Keys.End | Keys.Shift, Keys.Delete })
                        {
                            Key(canvas, key);
                        }
                        Assert.Equal("He", ById(canvas, "t").InnerText);
                        canvas.Undo();
                        Assert.Equal(before, ById(canvas, "t").InnerXml);
                        canvas.Redo();
                        Assert.Equal("He", ById(canvas, "t").InnerText);
                    }
                }
            });
        }
    }
}
