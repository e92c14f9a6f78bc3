/*
 * Holds process-wide service settings in one instance, built eagerly, that reads OpCoCode from the
 * app settings once.
 */
namespace Eai.Shell.Model.Services {
  using System;
  using System.Configuration;

  ///<summary>Capacités du service, lues dans les réglages du programme (App.config).</summary>
  public class ServiceCapabilities {
    private static readonly ServiceCapabilities _instance = new ServiceCapabilities ();

    private ServiceCapabilities () {
      string code = ConfigurationManager.AppSettings["OpCoCode"];
      // A missing or empty setting means Autonome; any other text goes to Enum.Parse, which throws
      // on a value it does not recognize.
      OpCoCode = String.IsNullOrEmpty (code) ? ServiceOpCoCodeEnum.Autonome : (ServiceOpCoCodeEnum)Enum.Parse (typeof (ServiceOpCoCodeEnum), code);
    }

    public static ServiceCapabilities Instance {
      get {
        return _instance;
      }
    }

    /// <summary>
    /// Settable, so callers can switch the mode of the single shared instance at run time.
    /// </summary>
    public ServiceOpCoCodeEnum OpCoCode { get; set; }
  }
}
