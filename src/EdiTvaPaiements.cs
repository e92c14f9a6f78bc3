/*
 * Copies the pivot's payment lines into a list when built, lets callers read and edit them, and
 * writes them back as new pivot lines through CreateEdiPayments. The mode is an int in the pivot
 * and EdiTvaModePaiement here, converted by a cast in both directions.
 */
namespace Eai.Services.Declarations.Model.Declaration {
  using System.Collections.Generic;
  using SageEdiTvaLib;

  ///<summary>Lignes de paiement de la déclaration.</summary>
  public class EdiTvaPaiements {
    private List<EdiTvaPaiement> _paiements = new List<EdiTvaPaiement> ();

    public EdiTvaPaiements (EdiTVAPivot12 pivot) {
      foreach (EdiTVAPaiement ligne in pivot.Identif.Paiements.Lignes) {
        EdiTvaPaiement paiement = new EdiTvaPaiement ();
        paiement.Montant      = ligne.Montant;
        paiement.RibIban      = ligne.RibIban;
        paiement.RibCodeBic   = ligne.RibCodeBic;
        // The pivot codes 0 to 3 match the enum order Aucun, Cheque, Espece, Virement.
        paiement.ModePaiement = (EdiTvaModePaiement)ligne.ModePaiement;
        _paiements.Add (paiement);
      }
    }

    public int Count () {
      return _paiements.Count;
    }

    ///<summary>Ligne de paiement, à partir de 1.</summary>
    public EdiTvaPaiement Paiement (int i) {
      // Index 1 reads _paiements[0]; an index of 0 or above Count throws
      // ArgumentOutOfRangeException.
      return _paiements[i - 1];
    }

    public bool Contains (EdiTvaModePaiement mode) {
      return _paiements.Exists (p => p.ModePaiement == mode);
    }

    ///<summary>Écrit les lignes de paiement dans le pivot.</summary>
    public void CreateEdiPayments (EdiTVAPivot12 pivot) {
      // Lines are appended to whatever the pivot's list already holds; nothing is cleared here.
      foreach (EdiTvaPaiement paiement in _paiements) {
        EdiTVAPaiement ligne = new EdiTVAPaiement ();
        ligne.Montant      = paiement.Montant;
        ligne.RibIban      = paiement.RibIban;
        ligne.RibCodeBic   = paiement.RibCodeBic;
        ligne.ModePaiement = (int)paiement.ModePaiement;
        pivot.Identif.Paiements.Lignes.Add (ligne);
      }
    }
  }
}
