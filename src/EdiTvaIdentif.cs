namespace Eai.Services.Declarations.Model.Declaration {
  using System;
  using System.Globalization;
  using SageEdiTvaLib;
  using Ubiquis.Kernel.Core;

  ///<summary>Identification de la déclaration : redevable, représentant, signataire du remboursement, période.</summary>
  public class EdiTvaIdentif {
    private const string FORMAT_DATE = "dd/MM/yyyy";

    public EdiTvaIdentif (EdiTVAIdentif identif) {
      Redevable          = identif.Redevable;
      Representant       = identif.Representant;
      Remboursement      = identif.Remboursement;
      Periode            = identif.Periode;
      DateCession        = identif.DateCession;
      SocieteFrancaise   = identif.SocieteFrancaise == 1;
      HorsCE             = identif.HorsCE == 1;
      PaiementImputation = identif.Paiements.PaiementImputation == 1;
      Errors             = new UbiErrorContainer ();
    }

    public EdiTVARedevable Redevable { get; private set; }

    public EdiTVARepresentant Representant { get; private set; }

    public EdiTVARemboursement Remboursement { get; private set; }

    public EdiTVAPeriode Periode { get; private set; }

    ///<summary>Début de la période, tel que saisi (JJ/MM/AAAA).</summary>
    public string PeriodeDebut { get; set; }

    ///<summary>Fin de la période, telle que saisie (JJ/MM/AAAA).</summary>
    public string PeriodeFin { get; set; }

    public string DateCession { get; set; }

    public bool SocieteFrancaise { get; set; }

    public bool HorsCE { get; set; }

    public bool PaiementImputation { get; set; }

    ///<summary>Erreurs de la dernière écriture dans le pivot.</summary>
    public UbiErrorContainer Errors { get; private set; }

    ///<summary>Écrit l'identification dans celle du pivot, sauf les paiements.</summary>
    public void CreateToTva (EdiTVAIdentif identif) {
      Errors = new UbiErrorContainer ();
      _lirePeriode (PeriodeDebut, "début", ref Periode.Debut);
      _lirePeriode (PeriodeFin, "fin", ref Periode.Fin);
      identif.Redevable        = Redevable;
      identif.Representant     = Representant;
      identif.Remboursement    = Remboursement;
      identif.Periode          = Periode;
      identif.DateCession      = DateCession;
      identif.SocieteFrancaise = SocieteFrancaise ? 1 : 0;
      identif.HorsCE           = HorsCE ? 1 : 0;
    }

    ///<summary>Lit une date de la période ; un texte illisible est une erreur et la laisse telle quelle.</summary>
    private void _lirePeriode (string texte, string borne, ref DateTime date) {
      DateTime dt;
      if (DateTime.TryParseExact (texte, FORMAT_DATE, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) {
        date = dt;
      }
      else {
        Errors.AddError (this, "Periode", "Période, " + borne + " : Format de date (" + texte + ") incorrect (JJ/MM/AAAA).");
      }
    }
  }
}
