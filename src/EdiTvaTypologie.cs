namespace Eai.Services.Declarations.Model.Declaration {
  ///<summary>Type de TVA, qui borne les modes de paiement ; Aucune : pas de typologie choisie.</summary>
  public enum EdiTvaTypologie {
    Aucune,
    T1,
    T2,
    T3,
    T4
  }
}
