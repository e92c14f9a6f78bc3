namespace Eai.Services.Declarations.Model.Declaration {
  ///<summary>Mode de paiement d'une ligne de paiement.</summary>
  public enum EdiTvaModePaiement {
    Aucun,
    Cheque,
    Espece,
    Virement
  }
}
