/*
 * Writes text to a dedicated pane of the Visual Studio Output window and brings that pane or the
 * window forward. Clear, Write and Activate each fetch the pane through GetPriveLixPane, so
 * callers need no setup step first. That helper asks the output window to create the pane and then
 * looks it up by the same GUID. Activate handles two things independently: it can select the pane,
 * and it can show the Output tool window frame with or without focus.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace PriveLix.VS
{

  public class OutputWindow : Interface.IOutputWindow
  {
    private readonly IVsUIShell vsUIShell;
    private readonly IVsOutputWindow vsOutputWindow;

    // {E9D47688-078A-4ba2-A204-6B5647FF7CD0}
    private Guid GUID_PriveLixPane = new Guid(
      0xe9d47688, 0x78a, 0x4ba2, 0xa2, 0x4, 0x6b, 0x56, 0x47, 0xff, 0x7c, 0xd0);

    // {34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}
    private Guid GUID_OutputToolWindow = new Guid(
      0x34E76E81, 0xEE4A, 0x11D0, 0xAE, 0x2E, 0x00, 0xA0, 0xC9, 0x0F, 0xFF, 0xC3);

    public OutputWindow(IVsUIShell vsUIShell, IVsOutputWindow vsOutputWindow)
    {
      this.vsUIShell = vsUIShell;
      this.vsOutputWindow = vsOutputWindow;
    }

    public void Clear()
    {
      IVsOutputWindowPane vsOutputWindowPane = GetPriveLixPane();
      vsOutputWindowPane.Clear();
    }

    public void Write(string text)
    {
      IVsOutputWindowPane vsOutputWindowPane = GetPriveLixPane();
      vsOutputWindowPane.OutputString(text);
    }

    public void Activate(bool activatePane, Interface.ActivateWindow activateWindow)
    {
      if (activatePane)
      {
        IVsOutputWindowPane vsOutputWindowPane = GetPriveLixPane();
        vsOutputWindowPane.Activate();
      }

      if (activateWindow != Interface.ActivateWindow.DoNot)
      {
        IVsWindowFrame pFrame;
        // The Output tool window frame is looked up by its GUID; if no frame comes back, nothing
        // is shown.
        this.vsUIShell.FindToolWindow(0, ref GUID_OutputToolWindow, out pFrame);
        if (pFrame != null)
        {
          switch (activateWindow)
          {
            case Interface.ActivateWindow.NoFocus:
              // ShowNoActivate displays the frame without taking keyboard focus, whereas Show also
              // activates it.
              pFrame.ShowNoActivate();
              break;
            case Interface.ActivateWindow.Focus:
              pFrame.Show();
              break;
          }
        }
      }
    }

    private IVsOutputWindowPane GetPriveLixPane()
    {
      // Creating before getting ensures a pane with this GUID exists when GetPane runs; the two
      // zero flags mean the pane is neither made visible on creation nor cleared with the
      // solution.
      int hr = vsOutputWindow.CreatePane(ref GUID_PriveLixPane, "PriveLix" , 0, 0);

      IVsOutputWindowPane vsOutputWindowPane;
      hr = vsOutputWindow.GetPane(ref GUID_PriveLixPane, out vsOutputWindowPane);
      return vsOutputWindowPane;
    }
  }
}
