namespace Eai.Shell.Model.Services {
  ///<summary>Mode du service : autonome, ou consolidé (OperationalCustomerServices).</summary>
  public enum ServiceOpCoCodeEnum {
    Autonome,
    OperationalCustomerServices
  }
}
