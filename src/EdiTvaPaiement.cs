/*
 * Holds the amount, the bank details and the mode of one payment line, as read from or written to
 * the pivot.
 */
namespace Eai.Services.Declarations.Model.Declaration {
  ///<summary>Ligne de paiement.</summary>
  public class EdiTvaPaiement {
    public double Montant { get; set; }

    public string RibIban { get; set; }

    public string RibCodeBic { get; set; }

    public EdiTvaModePaiement ModePaiement { get; set; }
  }
}
