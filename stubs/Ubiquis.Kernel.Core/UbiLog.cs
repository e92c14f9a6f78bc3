// Stand-in for the kernel library Ubiquis.Kernel.Core, which can't be had here: the debug log,
// written to standard error.
namespace Ubiquis.Kernel.Core {
  using System;

  ///<summary>Journal de mise au point.</summary>
  public static class UbiLog {
    public static void Debug (Exception ex) {
      Console.Error.WriteLine (ex);
    }
  }
}
