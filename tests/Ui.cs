using System;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// Answers the next modal dialog of a type once it is open, as a user would.
/// </summary>
static class Ui
{
    /// <summary>
    /// Answers the file dialog that the count from a file opens with the given path, or cancels
    /// it when the path is null. Stopping the timer returned drops the answers not used.
    /// </summary>
    public static Timer PickFile(string path, int times = 1)
    {
        Timer timer = new Timer { Interval = 300 };
        var seen = new System.Collections.Generic.Dictionary<Form, DateTime>();
        timer.Tick += (s, e) =>
        {
            foreach (Form form in Application.OpenForms)
            {
                var controls = CountTests.Descendants(form).ToList();
                var name = controls.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                var open = controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Open");
                if (name == null || open == null || !open.CanSelect)
                    continue;
                // Mono's file dialog fills its list on a thread; Open pressed meanwhile can lock it.
                if (!seen.ContainsKey(form))
                    seen[form] = DateTime.Now;
                if (DateTime.Now - seen[form] < TimeSpan.FromSeconds(1))
                    return;
                seen.Remove(form);
                if (--times == 0)
                    timer.Stop();
                name.Text = path ?? "";
                (path == null ? controls.OfType<Button>().First(b => b.Text == "Cancel") : open).PerformClick();
                return;
            }
        };
        timer.Start();
        return timer;
    }

    /// <summary>
    /// Calls a control's private handler, as its button or event does.
    /// </summary>
    public static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(target, args);
    }

    public static void Soon<T>(Action<T> answer, Func<T, bool> which = null) where T : Form
    {
        Timer timer = new Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Modal && f.Visible && (which == null || which(f)));
            if (form == null)
                return;
            timer.Stop();
            answer(form);
        };
        timer.Start();
    }

    /// <summary>
    /// Types the text into the next GetStringDialog and presses OK.
    /// </summary>
    public static void Type(string text)
    {
        Soon<FlashGrow20.GetStringDialog>(d => { d.comboBox.Text = text; d.DialogResult = DialogResult.OK; });
    }

    /// <summary>
    /// Presses the button with this text on the next message box.
    /// </summary>
    public static void Press(string button, Action<string> message = null)
    {
        Soon<Form>(f =>
        {
            // Mono's message box draws its text, kept in a field of the form.
            message?.Invoke(f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(f) as string);
            CountTests.Descendants(f).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
        }, f => f.GetType().Name == "MessageBoxForm");
    }
}
