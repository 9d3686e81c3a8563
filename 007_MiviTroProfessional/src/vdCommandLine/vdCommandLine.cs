using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using MiviTro.Actions;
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
    /// method of vdCommandAction named like it, with or without the "Cmd" prefix).
    /// </summary>
    public class vdCommandLine : UserControl
    {
        TextBox mHistory = new TextBox();
        TextBox mInput = new TextBox();
        vdDocument mDocument;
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

        /// <summary>The method of vdCommandAction a command name runs; null when there is none.</summary>
        static MethodInfo FindCommand(string name)
        {
            foreach (MethodInfo m in typeof(vdCommandAction).GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (string.Compare(m.Name, name, StringComparison.OrdinalIgnoreCase) != 0 && string.Compare(m.Name, "Cmd" + name, StringComparison.OrdinalIgnoreCase) != 0) continue;
                bool allObjects = true;
                foreach (ParameterInfo p in m.GetParameters()) if (p.ParameterType != typeof(object)) allObjects = false;
                if (allObjects) return m;
            }
            return null;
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
            MethodInfo method = FindCommand(text);
            bool success = false;
            if (CommandExecute != null) CommandExecute(text, method != null, ref success);
            if (success || method == null || mDocument == null) return success;
            object result = method.Invoke(mDocument.CommandAction, new object[method.GetParameters().Length]);
            return !(result is bool) || (bool)result;
        }
    }
}
