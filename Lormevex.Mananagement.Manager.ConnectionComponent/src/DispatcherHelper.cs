using System.Linq;
using System.Windows.Threading;

namespace Lormevex.Mananagement.Manager.ConnectionComponent
{
  public class DispatcherHelper
  {
    private static readonly DispatcherOperationCallback ExitFrameCallback = new DispatcherOperationCallback(ExitFrame);

    /// <devdoc>
    /// Call this when you need to update the UI from the main worker thread
    /// </devdoc>
    public static void DoEvents()
    {
      var nestedFrame = new DispatcherFrame();
      // At Background priority this callback runs only after the pending input and render work
      // ahead of it, so the nested frame lets the UI repaint first.
      var exitOp = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, ExitFrameCallback, nestedFrame);

      Dispatcher.PushFrame(nestedFrame);
      // If the frame ended some other way, abort the queued callback so it never runs later
      // against a stale frame.
      if (exitOp.Status != DispatcherOperationStatus.Completed)
      {  
        exitOp.Abort();
      }
    }

    /// <devdoc>
    /// Gets called by the nested frame
    /// </devdoc>
    static object ExitFrame(object state)
    {
      var frame = state as DispatcherFrame;
      if (frame != null)
      {
        frame.Continue = false;
      }
      return null;
    }
  }
}
