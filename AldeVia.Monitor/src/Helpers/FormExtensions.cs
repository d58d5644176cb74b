/*
 * Sets common Windows Forms control properties from any thread. Each method checks InvokeRequired
 * and, when called off the control's UI thread, re-enters itself through Invoke so the assignment
 * happens on the UI thread.
 */
using System.Drawing;
using System.Windows.Forms;

namespace AldeVia.Monitor.Helpers;

public static class FormExtensions
{
    public static void SetTextSafe(this Control c, string text)
    {
        if (c.InvokeRequired)
        {
            // Invoke is synchronous, so the background caller waits until the UI thread has run
            // the update. Inside the delegate InvokeRequired is false, and the else branch assigns
            // the value.
            c.Invoke(new MethodInvoker(delegate { c.SetTextSafe(text); }));
        }
        else
        {
            c.Text = text;
        }
    }

    public static void SetEnabledSafe(this Control c, bool enabled)
    {
        if (c.InvokeRequired)
        {
            c.Invoke(new MethodInvoker(delegate { c.SetEnabledSafe(enabled); }));
        }
        else
        {
            c.Enabled = enabled;
        }
    }

    public static void SetBackColorSafe(this Control c, Color backColor)
    {
        if (c.InvokeRequired)
        {
            c.Invoke(new MethodInvoker(delegate { c.SetBackColorSafe(backColor); }));
        }
        else
        {
            c.BackColor = backColor;
        }
    }

    public static void SetForeColorSafe(this Control c, Color foreColor)
    {
        if (c.InvokeRequired)
        {
            c.Invoke(new MethodInvoker(delegate { c.SetForeColorSafe(foreColor); }));
        }
        else
        {
            c.ForeColor = foreColor;
        }
    }

    public static void SetVisibleSafe(this Control c, bool visible)
    {
        if (c.InvokeRequired)
        {
            c.Invoke(new MethodInvoker(delegate { c.SetVisibleSafe(visible); }));
        }
        else
        {
            c.Visible = visible;
        }
    }

    /// <summary>
    /// Takes a CheckBox rather than a Control because Checked is not a member of Control.
    /// </summary>
    public static void SetCheckedSafe(this CheckBox c, bool isChecked)
    {
        if (c.InvokeRequired)
        {
            c.Invoke(new MethodInvoker(delegate { c.SetCheckedSafe(isChecked); }));
        }
        else
        {
            c.Checked = isChecked;
        }
    }
}
