using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The real MainForm, created as Program.Main creates it and run on a UI thread of its own; the
/// test reads and acts on it through that thread.
/// </summary>
sealed class Window : IDisposable
{
    public MainForm Form;
    /// <summary>The licensed client that Licensed made for this window; it goes with the window.</summary>
    ClientApi licensed;
    static Control pump;

    /// <summary>One UI thread for every window: Mono posts the WinForms continuations through a control of the first UI thread.</summary>
    static Window()
    {
        var ready = new ManualResetEventSlim(); Control control = null;
        var thread = new Thread(() => { control = new Control(); control.CreateControl(); ready.Set(); Application.Run(); }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA); thread.Start(); ready.Wait(); pump = control;
    }

    public Window(ClientApi api)
    {
        var shown = new ManualResetEventSlim();
        pump.Invoke(new Action(() => { Form = new MainForm(api); Form.Shown += (s, e) => shown.Set(); Form.Show(); }));
        Assert.True(shown.Wait(60000));
    }

    public T Ui<T>(Func<T> f) { return (T)Form.Invoke(f); }
    public void Ui(Action a) { Form.Invoke(a); }

    public T Field<T>(string name) { return (T)typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form); }
    public void Set(string name, object value) { Ui(() => typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Form, value)); }

    /// <summary>Runs one of the form's own methods on its UI thread and waits for the task it returns.</summary>
    public void Run(string method, params object[] args)
    {
        var m = typeof(MainForm).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).First(x => x.Name == method && x.GetParameters().Length == args.Length);
        var task = Ui(() => m.Invoke(Form, args) as Task);
        if (task != null) Assert.True(task.Wait(60000), method);
    }

    public string Text(string field) { return Ui(() => Field<Control>(field).Text); }
    public void Click(string button) { Ui(() => Field<Button>(button).PerformClick()); }

    public void Until(Func<bool> condition, string what, int seconds = 30)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!Ui(condition)) { if (DateTime.UtcNow > end) throw new TimeoutException(what + " · " + Text("status")); Thread.Sleep(100); }
    }

    /// <summary>A window whose start (with no stored licence: the account page and its offers) is done.</summary>
    public static Window Opened(ClientApi api)
    {
        var w = new Window(api);
        w.Until(() => w.Field<ComboBox>("plans").Items.Count > 0, "offers");
        return w;
    }

    /// <summary>Begins behind the licence check and loads the session as activation would, on the extraction page.</summary>
    public static Window Licensed(out ClientApi api)
    {
        api = Shared.Licensed();
        var w = Opened(api); w.licensed = api;
        w.Run("LoadSession");
        w.Click("navExtract");
        return w;
    }

    public Criterion[] Criteria() { return Ui(() => Field<FlowLayoutPanel>("criteria").Controls.Cast<Criterion>().ToArray()); }
    public static T Part<T>(object owner, string name)
    {
        for (var t = owner.GetType(); t != null; t = t.BaseType) { var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic); if (f != null) return (T)f.GetValue(owner); }
        throw new MissingFieldException(name);
    }

    /// <summary>Starts a full-source job and waits until the poll shows it completed with its rows.</summary>
    public void CompletedJob()
    {
        Until(() => Field<Button>("fullSource").Enabled, "full source");
        Click("fullSource");
        Until(() => Text("jobs").EndsWith("Terminé") && Field<DataGridView>("grid").RowCount > 0 && Text("status").StartsWith("Etat: Terminé"), "completed job");
    }

    /// <summary>The context menu that is open now (Mono lists every tool strip in ToolStripManager).</summary>
    public ContextMenuStrip Menu()
    {
        var all = (System.Collections.Generic.List<WeakReference>)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        return Ui(() => all.Select(x => x.Target).OfType<ContextMenuStrip>().LastOrDefault(m => m.Visible));
    }

    /// <summary>Answers the open save dialog with this path, as a user typing it and pressing Save.</summary>
    public void SaveAs(string path)
    {
        Form dialog = null;
        Until(() => (dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible)) != null, "save dialog");
        Ui(() =>
        {
            var owner = dialog.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
            Part<ComboBox>(owner, "fileNameComboBox").Text = path;
            Part<Button>(owner, "openSaveButton").PerformClick();
        });
    }

    /// <summary>Closes the window, then releases a licensed client on the UI thread: its poll still running there would otherwise sign with a key released under it, which Mono's RSA never finishes.</summary>
    public void Dispose() { try { Ui(() => { Form.Close(); licensed?.Dispose(); }); } catch (Exception) { } }
}
