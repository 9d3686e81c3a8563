using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;

namespace Tests.Programs
{
    /// <summary>
    /// SimpleCAD's Form1, shown as Program.Main shows it, with a user at its command line: Type runs a
    /// command as typed and answers each prompt in turn. An answer is a string (typed and Enter; "" is
    /// Enter alone), a gPoint (a left click on that user point of the drawing), Keys.Escape (cancels the
    /// waiting action), an Action (run when the program waits, e.g. to work an open dialog) or a Func&lt;bool&gt;
    /// (tried on each tick until it returns true; the next answers wait for it, e.g. while a held key works or a dialog opens).
    /// </summary>
    public sealed class SimpleCadSession : IDisposable
    {
        public readonly SimpleCAD.Form1 Form;
        public readonly vdControls.vdFramedControl Framed;
        readonly Queue<object> mAnswers = new Queue<object>();
        readonly Timer mTimer = new Timer();
        int mIdleTicks;

        public SimpleCadSession()
        {
            Form = new SimpleCAD.Form1();
            Form.Show();
            Application.DoEvents();
            Framed = Field<vdControls.vdFramedControl>(Form, "vdFramedControl");
            mTimer.Interval = 15;
            mTimer.Tick += delegate { Answer(); };
        }

        public vdDocument Doc { get { return Framed.BaseControl.ActiveDocument; } }

        /// <summary>The answers not taken when the last command ended.</summary>
        public int Unanswered { get { return mAnswers.Count; } }

        /// <summary>True when the last command still waited after every answer was given (and was cancelled).</summary>
        public bool Stuck { get; private set; }

        /// <summary>Types command in the command line, answering its prompts with answers; the command line's result.</summary>
        public bool Type(string command, params object[] answers)
        {
            return Run(delegate { return Framed.CommandLine.ExecuteCommand(command); }, answers);
        }

        /// <summary>Runs call (a menu click, a program's own call), answering the prompts it shows with answers.</summary>
        public T Run<T>(Func<T> call, params object[] answers)
        {
            mAnswers.Clear();
            foreach (object a in answers) mAnswers.Enqueue(a);
            mIdleTicks = 0;
            Stuck = false;
            mTimer.Start();
            try { return call(); }
            finally { mTimer.Stop(); Application.DoEvents(); }
        }

        /// <summary>A key pressed over the drawing (down, its character when it has one, up), as the control gets it; a held key waits for Release.
        /// A held Ctrl, Shift or Alt is held on the keyboard itself, so the program reads it in Control.ModifierKeys as a user's.</summary>
        public void Press(Keys key, char keyChar = '\0', bool hold = false)
        {
            if (hold && Keyboard(key, true)) return;
            Invoke("OnKeyDown", new KeyEventArgs(key));
            if (keyChar != '\0') Invoke("OnKeyPress", new KeyPressEventArgs(keyChar));
            if (!hold) Release(key);
        }

        /// <summary>A held key let go over the drawing, or on the keyboard, wherever the focus is, for a held Ctrl, Shift or Alt.</summary>
        public void Release(Keys key)
        {
            if (!Keyboard(key, false)) Invoke("OnKeyUp", new KeyEventArgs(key));
        }

        static readonly Dictionary<Keys, Keys> Modifiers = new Dictionary<Keys, Keys> { { Keys.ControlKey, Keys.Control }, { Keys.ShiftKey, Keys.Shift }, { Keys.Menu, Keys.Alt } };
        readonly List<Keys> mHeld = new List<Keys>();

        /// <summary>Presses or lets go a modifier key on the X keyboard (xdotool) and waits until the program reads it; false for other keys.
        /// The pointer goes over the window that has the focus first, as the keys go under it where no window manager gives the focus.</summary>
        bool Keyboard(Keys key, bool down)
        {
            Keys modifier;
            if (!Modifiers.TryGetValue(key & Keys.KeyCode, out modifier) || (!down && !mHeld.Remove(key & Keys.KeyCode))) return false;
            if (down) mHeld.Add(key & Keys.KeyCode);
            Form focused = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.ContainsFocus) ?? Form;
            Point p = focused.PointToScreen(new Point(focused.ClientSize.Width / 2, focused.ClientSize.Height / 2));
            using (Process x = Process.Start("xdotool", string.Format("mousemove {0} {1} {2} {3}_L", p.X, p.Y, down ? "keydown" : "keyup", modifier))) x.WaitForExit();
            for (int i = 0; i < 200 && ((Control.ModifierKeys & modifier) != 0) != down; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
            return true;
        }

        BaseAction Waiting
        {
            get
            {
                BaseAction action = Doc == null || Doc.ActiveLayOut == null ? null : Doc.ActiveLayOut.OverAllActiveAction;
                return action == null || action.IsStartUpAction || action.IsFinish ? null : action;
            }
        }

        void Answer()
        {
            BaseAction action = Waiting;
            if (mAnswers.Count > 0 && mAnswers.Peek() is Func<bool>)
            {
                // tried on each tick until it is done (a dialog that the program opens after a pick)
                if (((Func<bool>)mAnswers.Peek())()) { mAnswers.Dequeue(); mIdleTicks = 0; }
                else if (action != null && ++mIdleTicks > 100) action.CancelAction(action);
            }
            // an Action with no action waiting runs a few ticks on, once the command had the time to ask its next point
            else if (mAnswers.Count > 0 && (action != null || mAnswers.Peek() is Action && ++mIdleTicks > 3))
            {
                mIdleTicks = 0;
                object answer = mAnswers.Dequeue();
                if (answer is Action) ((Action)answer)();
                else if (answer is gPoint) Click((gPoint)answer);
                else if (answer is Keys && (Keys)answer == Keys.Escape) action.CancelAction(action);
                else Framed.CommandLine.ExecuteCommand((string)answer);
            }
            // a command that still waits when every answer is given is cancelled, so a test fails and does not hang
            else if (action != null && ++mIdleTicks > 100) { Stuck = true; action.CancelAction(action); }
        }

        /// <summary>A click (left unless button says) at a user point of the drawing, as the mouse gives it to the control;
        /// up false gives the press alone, as the control gets no release after a press that opened a dialog.</summary>
        public void Click(gPoint user, MouseButtons button = MouseButtons.Left, bool up = true)
        {
            gPoint pixel = MoveTo(user);
            int x = (int)Math.Round(pixel.x), y = (int)Math.Round(pixel.y);
            Mouse("OnMouseDown", button, x, y);
            if (up) Mouse("OnMouseUp", button, x, y);
        }

        /// <summary>True when the screen, as last painted, shows something other than the background at a world point or a pixel beside it.</summary>
        public bool Drawn(gPoint world)
        {
            Bitmap screen = Doc.ActiveLayOut.Render.GraphicsContext.MemoryBitmap;
            Color back = screen.GetPixel(screen.Width - 1, screen.Height - 1);
            gPoint p = Doc.ActiveLayOut.Render.World2Pixelmatrix.Transform(world);
            return (from dx in new[] { -1, 0, 1 } from dy in new[] { -1, 0, 1 } select screen.GetPixel((int)Math.Round(p.x) + dx, (int)Math.Round(p.y) + dy)).Any(c => c != back);
        }

        /// <summary>The mouse moved, no button pressed, over a user point of the drawing; its pixel.</summary>
        public gPoint MoveTo(gPoint user)
        {
            gPoint pixel = Doc.ActiveLayOut.Render.World2Pixelmatrix.Transform(Doc.User2WorldMatrix.Transform(user));
            Mouse("OnMouseMove", MouseButtons.None, (int)Math.Round(pixel.x), (int)Math.Round(pixel.y));
            return pixel;
        }

        /// <summary>A drag (left unless button says) from one user point of the drawing to another (pixels taken from the view at the start).</summary>
        public void Drag(gPoint from, gPoint to, MouseButtons button = MouseButtons.Left)
        {
            gPoint p1 = Doc.ActiveLayOut.Render.World2Pixelmatrix.Transform(Doc.User2WorldMatrix.Transform(from));
            gPoint p2 = Doc.ActiveLayOut.Render.World2Pixelmatrix.Transform(Doc.User2WorldMatrix.Transform(to));
            int x1 = (int)Math.Round(p1.x), y1 = (int)Math.Round(p1.y), x2 = (int)Math.Round(p2.x), y2 = (int)Math.Round(p2.y);
            Mouse("OnMouseMove", MouseButtons.None, x1, y1);
            Mouse("OnMouseDown", button, x1, y1);
            Mouse("OnMouseMove", button, x2, y2);
            Mouse("OnMouseUp", button, x2, y2);
        }

        void Mouse(string method, MouseButtons button, int x, int y)
        {
            Invoke(method, new MouseEventArgs(button, button == MouseButtons.None ? 0 : 1, x, y, 0));
        }

        void Invoke(string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(Framed.BaseControl, new object[] { e });
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public void Dispose()
        {
            mTimer.Dispose();
            // a key still held when a test failed is let go, so the next tests don't see it
            foreach (Keys key in mHeld.ToArray()) Release(key);
            Form.Close();
            Form.Dispose();
        }
    }
}
