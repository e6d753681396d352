using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using AndoridSyncGuide;

// Test helper: runs ExportAgent's Main on the test thread and, once its wizard shows, a script on a worker
// thread that acts on the wizard's UI thread as a user would: buttons are clicked through their Click
// events and message boxes answered. Whatever the script leaves open is closed, and the script fails.
sealed class Wizard
{
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
    public AndroidExportForm Form;

    public static void Main(string arg)
    {
        Assembly.Load("ExportAgent").GetType("ExportAgent.Program").GetMethod("Main", Any).Invoke(null, new object[] { new[] { arg } });
    }

    public static AndroidExportForm Run(string arg, Action<Wizard> script)
    {
        Wizard w = new Wizard();
        Exception failure = null;
        ManualResetEvent shown = new ManualResetEvent(false), done = new ManualResetEvent(false);
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += delegate
        {
            w.Form = Application.OpenForms.OfType<AndroidExportForm>().FirstOrDefault(f => f.Visible);
            if (w.Form != null) { timer.Stop(); shown.Set(); }
        };
        timer.Start();
        Thread thread = new Thread(() =>
        {
            if (WaitHandle.WaitAny(new WaitHandle[] { shown, done }, 60000) != 0) { failure = new Exception("the wizard did not open"); return; }
            try { script(w); }
            catch (Exception e) { failure = e; }
            if (done.WaitOne(failure == null ? 30000 : 0)) return;
            failure = failure ?? new Exception("the wizard is still open");
            do w.Form.BeginInvoke((Action)delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).Reverse().ToArray()) f.DialogResult = DialogResult.Cancel;
            }); while (!done.WaitOne(1000));
        });
        thread.Start();
        Main(arg);
        done.Set();
        thread.Join();
        timer.Dispose();
        if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
        return w.Form;
    }

    public T Ui<T>(Func<T> f)
    {
        return (T)Form.Invoke(f);
    }

    public T Get<T>(string field)
    {
        return Ui(() => (T)typeof(AndroidExportForm).GetField(field, Any).GetValue(Form));
    }

    public int Step
    {
        get { return Get<int>("mintStep"); }
    }

    /// <summary>Clicks the button without waiting: its handler may open a message box or run long.</summary>
    public void Click(string button)
    {
        Form.BeginInvoke((Action)(() => typeof(Control).GetMethod("OnClick", Any).Invoke(Get<Control>(button), new object[] { EventArgs.Empty })));
    }

    /// <summary>Waits up to a minute for what the UI thread sees.</summary>
    public void Until(Func<bool> condition)
    {
        for (int i = 0; !Ui(condition); i++)
        {
            if (i == 600) throw new TimeoutException();
            Thread.Sleep(100);
        }
    }

    /// <summary>Waits for a message box, answers it and returns its text.</summary>
    public string Answer(DialogResult answer)
    {
        Form box = null;
        Until(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f != Form && f.DialogResult == DialogResult.None)) != null);
        return Ui(() =>
        {
            box.DialogResult = answer;
            return (string)box.GetType().GetField("msgbox_text", Any).GetValue(box);
        });
    }
}
