/*
 * French message texts for the declaration's checks, kept as constants so that callers and tests
 * can compare messages against them.
 */
namespace Eai.Shell.Desktop.RenderPkg.Tva {
  ///<summary>Messages d'erreur de la déclaration de TVA.</summary>
  public static class EdiTvaResourceErr {
    public const string WarningAttention3519ARemplir = "Attention : un remboursement est demandé (ligne JB), le formulaire 3519 est à remplir.";
    public const string ErrorOnValidate = "La déclaration contient des erreurs.";
    /// <summary>
    /// {0} is a string.Format placeholder for the mode label; the tests compare only the text
    /// before the brace.
    /// </summary>
    public const string BadPaymentMode = "Le mode de paiement {0} n'est pas admis pour cette typologie.";
    /// <summary>
    /// {0} is filled by string.Format, so the exact message text differs from this constant.
    /// </summary>
    public const string BadTypology = "Un mode de paiement est choisi sans typologie : {0}.";
    /// <summary>
    /// Shown when the declaration has more than three payment lines.
    /// </summary>
    public const string ErrNbItemPrelev = "Trois lignes de paiement au plus.";
    public const string Empty3519 = "La demande de remboursement (3519) est vide.";
    public const string ErrAucunMontantRembourser = "Aucun montant à rembourser.";
    public const string ErrInfoDemandeurObligatoire = "Le nom et la qualité du demandeur du remboursement sont obligatoires.";
    public const string ErrLieuDemandeRembObligatoire = "Le lieu de la demande de remboursement est obligatoire.";
    public const string ErrAnnexe3310Saisie = "L'annexe 3310A est saisie sans déclaration CA3.";
  }
}
