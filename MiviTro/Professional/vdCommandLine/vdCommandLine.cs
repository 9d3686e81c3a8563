using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.vdCommandLine
{
    /// <summary>
    /// Raised before a typed command runs: isDefaultImplemented tells whether the command line
    /// knows it; set success to true when the handler ran it.
    /// </summary>
    public delegate void CommandExecuteEventHandler(string commandname, bool isDefaultImplemented, ref bool success);

    /// <summary>
    /// The command line of a document: the prompts and the history above, the input below.
    /// Enter sends the input to the action waiting for a value, or runs it as a command (a
    /// method of vdCommandAction named like its first word, with or without the "Cmd" prefix;
    /// the words after it are the command's arguments).
    /// </summary>
    public class vdCommandLine : UserControl
    {
        TextBox mHistory = new TextBox();
        TextBox mInput = new TextBox();
        vdDocument mDocument;
        string mLastCommand;
        int mHistoryLines = 3;

        public event CommandExecuteEventHandler CommandExecute;

        public vdCommandLine()
        {
            mHistory.Multiline = true;
            mHistory.ReadOnly = true;
            mHistory.ScrollBars = ScrollBars.Vertical;
            mHistory.Dock = DockStyle.Fill;
            mInput.Dock = DockStyle.Bottom;
            mInput.KeyDown += new KeyEventHandler(mInput_KeyDown);
            Controls.Add(mHistory);
            Controls.Add(mInput);
            Height = 80;
        }

        /// <summary>The number of history lines shown.</summary>
        public int HistoryLines
        {
            get { return mHistoryLines; }
            set { mHistoryLines = Math.Max(1, value); Height = mInput.Height + mHistoryLines * Font.Height + 6; }
        }

        /// <summary>The document the commands run on; null detaches the command line.</summary>
        public vdDocument Document { get { return mDocument; } }

        public void SelectDocument(vdDocument document)
        {
            if (mDocument == document) return;
            if (mDocument != null) mDocument.OnPrompt -= new vdDocument.PromptEventHandler(doc_OnPrompt);
            mDocument = document;
            if (mDocument != null) mDocument.OnPrompt += new vdDocument.PromptEventHandler(doc_OnPrompt);
        }

        void doc_OnPrompt(object sender, ref string promptstr)
        {
            if (promptstr == null) return;
            AddHistory(promptstr);
        }

        void AddHistory(string text)
        {
            // a prompt of a worker thread (a job's report) is written by the thread of the control
            if (mHistory.InvokeRequired) { mHistory.BeginInvoke(new Action<string>(AddHistory), text); return; }
            mHistory.AppendText(text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine) + Environment.NewLine);
        }

        void mInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                string text = mInput.Text;
                mInput.Text = "";
                e.Handled = true;
                e.SuppressKeyPress = true;
                ExecuteCommand(text);
            }
            else if (e.KeyCode == Keys.Escape && mDocument != null && mDocument.ActiveLayOut != null)
            {
                BaseAction action = mDocument.ActiveLayOut.OverAllActiveAction;
                if (action != null && !action.IsStartUpAction) action.CancelAction(action);
            }
        }

        /// <summary>Types the key in the input of the command line (a key pressed over the drawing).</summary>
        public void SendKeyPress(KeyPressEventArgs e)
        {
            if (e == null) return;
            if (e.KeyChar == '\r')
            {
                string text = mInput.Text;
                mInput.Text = "";
                ExecuteCommand(text);
            }
            else if (e.KeyChar == '\b')
            {
                if (mInput.Text.Length > 0) mInput.Text = mInput.Text.Substring(0, mInput.Text.Length - 1);
            }
            else if (!char.IsControl(e.KeyChar))
            {
                mInput.AppendText(e.KeyChar.ToString());
            }
            mInput.SelectionStart = mInput.Text.Length;
        }

        /// <summary>Runs command when the application is idle again (after the event that asks for it).</summary>
        public void PostExecuteCommand(string command)
        {
            if (IsHandleCreated) BeginInvoke(new Func<string, bool>(ExecuteCommand), command);
            else ExecuteCommand(command);
        }

        /// <summary>
        /// The method of vdCommandAction a command name runs: of its overloads whose arguments can be
        /// typed or left to ask the user (object, string, out results) or take a default (values), the one
        /// that asks the most, and of those the one with the fewest defaults; null when there is none.
        /// </summary>
        static MethodInfo FindCommand(string name)
        {
            MethodInfo found = null;
            int foundAsked = 0, foundDefaults = 0;
            foreach (MethodInfo m in typeof(vdCommandAction).GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (string.Compare(m.Name, name, StringComparison.OrdinalIgnoreCase) != 0 && string.Compare(m.Name, "Cmd" + name, StringComparison.OrdinalIgnoreCase) != 0) continue;
                bool typed = true;
                int asked = 0, defaults = 0;
                foreach (ParameterInfo p in m.GetParameters())
                {
                    if (p.IsOut || p.ParameterType == typeof(object) || p.ParameterType == typeof(string)) asked++;
                    else if (p.ParameterType.IsValueType) defaults++;
                    else typed = false;
                }
                if (typed && (found == null || asked > foundAsked || (asked == foundAsked && defaults < foundDefaults)))
                {
                    found = m;
                    foundAsked = asked;
                    foundDefaults = defaults;
                }
            }
            return found;
        }

        /// <summary>
        /// The arguments of method from the words typed after its name, in order: a number is a double
        /// and "x,y[,z]" a gPoint where any object is taken; an argument not typed is null (the command asks the user); a
        /// value type, which no prompt asks, takes its default.
        /// </summary>
        static object[] Arguments(MethodInfo method, string[] words)
        {
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                double number;
                if (type.IsValueType) args[i] = System.Activator.CreateInstance(type);
                else if (parameters[i].IsOut || i + 1 >= words.Length) continue;
                else if (type == typeof(object) && double.TryParse(words[i + 1], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out number)) args[i] = number;
                else if (type == typeof(object) && TypedPoint(words[i + 1]) != null) args[i] = TypedPoint(words[i + 1]);
                else args[i] = words[i + 1];
            }
            return args;
        }

        /// <summary>The point a word "x,y" or "x,y,z" of numbers gives (user coordinates); null for another word.</summary>
        static gPoint TypedPoint(string word)
        {
            string[] xyz = word.Split(',');
            double[] v = new double[3];
            if (xyz.Length < 2 || xyz.Length > 3) return null;
            for (int i = 0; i < xyz.Length; i++)
                if (!double.TryParse(xyz[i], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out v[i])) return null;
            return new gPoint(v[0], v[1], v[2]);
        }

        /// <summary>
        /// Gives text to the action waiting for a value, or runs it as a command; true when it was
        /// taken.
        /// </summary>
        public bool ExecuteCommand(string text)
        {
            if (text == null) text = "";
            text = text.Trim();
            BaseAction action = (mDocument != null && mDocument.ActiveLayOut != null) ? mDocument.ActiveLayOut.OverAllActiveAction : null;
            // Enter or a right click with no command running repeats the last command
            if (text == "" && (action == null || action.IsStartUpAction)) text = mLastCommand ?? "";
            if (text == "" && (action == null || action.IsStartUpAction)) return false;
            AddHistory(text);
            // the document's ActionParse sees the input first; what the action does not take may run as a command
            if (action != null && !action.IsStartUpAction)
            {
                if (mDocument.RaiseActionParse(action.GetType().Name, text)) return true;
                try { if (action.Parse(text, mDocument.User2WorldMatrix, mDocument.lunits, mDocument.aunits)) return true; }
                catch (FormatException) { } // a value the action cannot read
            }
            if (text == "") return false;
            string[] words = text.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            MethodInfo method = FindCommand(words[0]);
            bool success = false;
            if (CommandExecute != null) CommandExecute(text, method != null, ref success);
            if (success || method != null) mLastCommand = text;
            if (success || method == null || mDocument == null) return success;
            object[] args = Arguments(method, words);
            object result = method.Invoke(mDocument.CommandAction, args);
            if (result is bool && !(bool)result) return false;
            // what the command gives back (its out values, a result other than success) is shown to the user
            ParameterInfo[] parameters = method.GetParameters();
            for (int i = 0; i < parameters.Length; i++) if (parameters[i].IsOut) AddHistory(parameters[i].Name + ": " + args[i]);
            if (result != null && !(result is bool)) AddHistory(words[0] + ": " + result);
            return true;
        }
    }
}
