using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives a shown form as a user would: finds its controls by their text, clicks them, pumps
// messages, and closes the message boxes the form opens, noting each box's caption.
internal sealed class FormDriver : IDisposable
{
    /// <summary>
    /// This Windows Forms timer ticks on the UI thread only while messages are pumped, by Pump or
    /// by a modal loop, and it closes every open form other than the driven one.
    /// </summary>
    private readonly System.Windows.Forms.Timer boxCloser = new System.Windows.Forms.Timer { Interval = 50 };
    public readonly Form Form;
    public readonly List<string> ClosedBoxes = new List<string>();

    public FormDriver(Form form)
    {
        Form = form;
        boxCloser.Tick += delegate
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(open => open != Form).ToList())
            {
                ClosedBoxes.Add(box.Text);
                box.Close();
            }
        };
        boxCloser.Start();
        form.Show();
        Pump(() => form.Visible, 5);
    }

    public T Find<T>(Func<T, bool> match) where T : Control
    {
        // Searches only the form's top-level controls, so controls inside a panel are not found.
        // Throws when none match.
        return Form.Controls.OfType<T>().First(match);
    }

    public Button Button(string text)
    {
        return Find<Button>(button => button.Text == text);
    }

    public void Click(string text)
    {
        Button(text).PerformClick();
        // A condition that is always true gives a single DoEvents pass.
        Pump(() => true, 0);
    }

    /// <summary>
    /// Pumps at least once, even when seconds is 0. Returns whether done held before time ran out.
    /// </summary>
    public bool Pump(Func<bool> done, double seconds)
    {
        Stopwatch watch = Stopwatch.StartNew();
        do
        {
            Application.DoEvents();
            if (done()) return true;
            Thread.Sleep(20);
        }
        while (watch.Elapsed.TotalSeconds < seconds);
        return false;
    }

    public void Dispose()
    {
        boxCloser.Dispose();
        if (!Form.IsDisposed) Form.Dispose();
    }
}
