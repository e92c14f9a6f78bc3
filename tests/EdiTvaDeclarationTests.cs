/*
 * Drives the declaration through the steps the program chains (open from pivot XML, control,
 * compute, save) and checks the results against a sample CA3 declaration file. Each test gets its
 * own temp folder holding its OGA table. Helpers build a pivot from the sample and serialize it
 * with Write2 for opening. They also gather control messages and read the saved XML back into a
 * pivot. One test starts the built program in a child process to check its exit codes and its
 * written result.
 */
namespace Eai.Services.Declarations.Desktop.Tests {
  using System;
  using System.Diagnostics;
  using System.IO;
  using System.Linq;
  using System.Xml;
  using SageEdiTvaLib;
  using Ubiquis.Kernel.Core;
  using Eai.Services.Declarations.Desktop;
  using Eai.Services.Declarations.Model;
  using Eai.Services.Declarations.Model.Declaration;
  using Eai.Shell.Desktop.RenderPkg.Tva;
  using Eai.Shell.Model.Services;
  using Xunit;

  ///<summary>Les travaux de la déclaration, comme le démarrage les enchaîne (les dates sont lues en fr-FR).</summary>
  public class EdiTvaDeclarationTests : IDisposable {
    /// <summary>
    /// A relative path, so the sample is read from the current directory of the test run.
    /// </summary>
    private const string EXEMPLE = "declaration-ca3.xml";
    private const string SIRET   = "73282932000074";

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a fresh folder and table;
    /// Dispose removes the folder recursively.
    /// </summary>
    private readonly string _dossier = Path.Combine (Path.GetTempPath (), Guid.NewGuid ().ToString ());
    private readonly string _table;

    public EdiTvaDeclarationTests () {
      Directory.CreateDirectory (_dossier);
      _table = Path.Combine (_dossier, "oga-clients.xml");
    }

    public void Dispose () {
      Directory.Delete (_dossier, true);
    }

    /// <summary>
    /// Re-reads the file on each call, so a test may change the returned pivot without affecting
    /// other calls.
    /// </summary>
    private static EdiTVAPivot12 Exemple () {
      EdiTVAPivot12 pivot = new EdiTVAPivot12 ();
      pivot.Read (File.ReadAllText (EXEMPLE));
      return pivot;
    }

    /// <summary>
    /// Fills the pivot's OGA recipient so that opening records it for the client; the OGA tests
    /// expect these values to come back.
    /// </summary>
    private static EdiTVAPivot12 AvecOga (EdiTVAPivot12 pivot) {
      EdiTVADestinataire oga = pivot.DestinataireOGA;
      oga.Designation        = "OGA du Rhône";
      oga.NumeroReference    = "OGA-123";
      oga.Reference2         = "REF-9";
      oga.Identifiant        = "123456789";
      oga.Adresse.Numero     = 7;
      oga.Adresse.Voie       = "quai Perrache";
      oga.Adresse.CodePostal = "69286";
      oga.Adresse.Ville      = "Lyon Cedex";
      return pivot;
    }

    /// <summary>
    /// Goes through Write2 and an XmlDocument as the program does. Every opening in one test uses
    /// the same table, so a later opening sees rows written by an earlier one.
    /// </summary>
    private EdiTvaDeclaration Ouvrir (EdiTVAPivot12 pivot) {
      XmlDocument document = new XmlDocument ();
      document.LoadXml (pivot.Write2 ());
      return new EdiTvaDeclaration (document, new EdiDeclarationManager (_table));
    }

    private static string[] Controler (EdiTvaDeclaration declaration) {
      UbiErrorContainer errors = new UbiErrorContainer ();
      declaration.ControlDeclaration (errors);
      // Only the messages are kept; GlobalMessage is dropped here.
      return errors.Errors.Select (e => e.Message).ToArray ();
    }

    /// <summary>
    /// Save fills an empty document, which is then read back into a fresh pivot for checking.
    /// </summary>
    private static EdiTVAPivot12 Resultat (EdiTvaDeclaration declaration) {
      XmlDocument document = new XmlDocument ();
      declaration.Save (ref document);
      EdiTVAPivot12 pivot = new EdiTVAPivot12 ();
      pivot.Read (document.OuterXml);
      return pivot;
    }

    /// <summary>
    /// A new manager reads the table file as stored on disk; the result is null when the client has
    /// no row.
    /// </summary>
    private EdiTvaOgaUsed OgaDuClient (string siret) {
      return new EdiDeclarationManager (_table).GetTvaOgaUsedByRefClient (siret);
    }

    [Fact]
    public void OuvrirLitFormulairesIdentificationPaiementsEtTotaux () {
      EdiTvaDeclaration d = Ouvrir (Exemple ());
      Assert.True (d.Contains ("3310CA3") && d.Contains ("3310A") && d.Contains ("3519"));
      Assert.Equal (1200, d.Form ("3310CA3").Taxe ("GH").Valeur);
      // The sample's totals imply HG 350 and KB 40: à régler is 1200 − 350 = 850 and à payer is
      // 850 + 40 = 890, with no excédent.
      Assert.Equal (new object[] { 850.0, 40.0, 890.0, false, 0.0 }, new object[] { d.ARegler, d.TaxeAssimile, d.APayer, d.Neant, d.Excedent });
      Assert.Equal ("Boulangerie Martin SARL", d.Identif.Representant.Nom);
      Assert.Equal ("Lyon", d.Identif.Representant.Adresse.Ville);
      Assert.Equal (new[] { "Paul Martin", "Gérant", "Lyon" }, new[] { d.Identif.Remboursement.Nom, d.Identif.Remboursement.Qualite, d.Identif.Remboursement.Ville });
      Assert.Equal ("01/11/2026", d.Identif.PeriodeDebut);
      Assert.Equal (EdiTvaModePaiement.Virement, d.Paiements.Paiement (1).ModePaiement);
      Assert.Equal ("Déclaration de novembre", d.Commentaire);
    }

    [Fact]
    public void DeuxFormulairesDuMemeTypeFontEchouerLOuverture () {
      EdiTVAPivot12 pivot = Exemple ();
      pivot.Formulaires.AddNew (EdiTVAFormulaireType.TVAFORM_CA3);
      // The test expects opening to throw ArgumentException when a form type appears twice.
      Assert.Throws<ArgumentException> (() => Ouvrir (pivot));
    }

    [Fact]
    public void LesAcomptesNeSontLusQuAvecUn3514 () {
      EdiTVAPivot12 pivot = Exemple ();
      pivot.Acompte = 300;
      // Acomptes stay 0 until an INTRACOMCABINE form is present, the form the test name calls the
      // 3514.
      Assert.Equal (0, Ouvrir (pivot).Acompte);
      pivot.Formulaires.AddNew (EdiTVAFormulaireType.TVAFORM_INTRACOMCABINE);
      Assert.Equal (300, Ouvrir (pivot).Acompte);
    }

    [Fact]
    public void UneSaisieControleeEstRecalculeeParCompute () {
      EdiTvaDeclaration d = Ouvrir (Exemple ());
      d.Form ("3310CA3").Taxe ("GH").Valeur = 2000;
      Assert.Empty (Controler (d));
      // The control leaves the totals as read. Compute then gives 2000 − 350 = 1650 to pay and
      // 1650 + 40 = 1690 in all.
      Assert.Equal (850, d.ARegler);
      d.Compute ();
      Assert.Equal (new[] { 1650.0, 1690.0 }, new[] { d.ARegler, d.APayer });
    }

    [Fact]
    public void SaveRendLeDernierXmlQueLaDeclarationRelit () {
      EdiTvaDeclaration d = Ouvrir (Exemple ());
      d.Form ("3310CA3").Taxe ("HG").Valeur = 500;
      d.Commentaire = "Corrigée";
      // HG is controlled but not computed before saving. The re-read keeps HG 500, and the payment
      // line keeps the sample's 890.
      Controler (d);
      EdiTVAPivot12 resultat = Resultat (d);
      // The writer is not edited, yet it still has to pass through Save.
      Assert.Equal ("Cabinet Durand", resultat.Redacteur.Nom);
      EdiTvaDeclaration relue = Ouvrir (resultat);
      Assert.Equal (500, relue.Form ("3310CA3").Taxe ("HG").Valeur);
      Assert.Equal ("Corrigée", relue.Commentaire);
      Assert.Equal (890, relue.Paiements.Paiement (1).Montant);
    }

    [Fact]
    public void LeDemarrageEcritUnResultatQuIlRelit () {
      string resultat = Path.Combine (_dossier, "resultat.xml");
      string exe = Path.GetFullPath ("EdiTva.exe");
      // Without arguments the program prints its usage and exits with 2.
      Assert.Equal (2, Demarrer (exe));
      Assert.Equal (0, Demarrer (exe + " " + Path.GetFullPath (EXEMPLE) + " " + resultat));
      // The program re-reads its own result, so the written XML must open again.
      Assert.Equal (0, Demarrer (exe + " " + resultat + " " + Path.Combine (_dossier, "resultat2.xml")));
      // With the working directory set to _dossier, the program's table is expected at _table. A
      // declaration without an OGA leaves the client's row with an empty name.
      Assert.Equal ("", OgaDuClient (SIRET).Nom);
      File.WriteAllText (resultat, File.ReadAllText (resultat).Replace (SIRET, "7328293200007"));
      // A 13-digit SIRET fails the pivot's validation, so the exit code is 1. The input file can
      // also be the output file.
      Assert.Equal (1, Demarrer (exe + " " + resultat + " " + resultat));
    }

    private int Demarrer (string arguments) {
      // The built program is started under mono.
      ProcessStartInfo info = new ProcessStartInfo ("mono", arguments);
      info.WorkingDirectory = _dossier;
      info.UseShellExecute = false;
      info.RedirectStandardOutput = true;
      using (Process process = Process.Start (info)) {
        // Standard output is read to the end before WaitForExit so that a full pipe cannot block
        // the child process.
        process.StandardOutput.ReadToEnd ();
        process.WaitForExit ();
        return process.ExitCode;
      }
    }

    [Theory]
    [InlineData (EdiTvaTypologie.T1, EdiTvaModePaiement.Virement, EdiTvaResourceErr.BadPaymentMode)]
    [InlineData (EdiTvaTypologie.T3, EdiTvaModePaiement.Espece, EdiTvaResourceErr.BadPaymentMode)]
    [InlineData (EdiTvaTypologie.T3, EdiTvaModePaiement.Virement, null)]
    [InlineData (EdiTvaTypologie.Aucune, EdiTvaModePaiement.Virement, EdiTvaResourceErr.BadTypology)]
    [InlineData (EdiTvaTypologie.Aucune, EdiTvaModePaiement.Aucun, null)]
    public void LesModesDePaiementSuiventLaTypologie (EdiTvaTypologie typologie, EdiTvaModePaiement mode, string erreur) {
      EdiTvaDeclaration d = Ouvrir (Exemple ());
      d.Typologie = typologie;
      d.Paiements.Paiement (1).ModePaiement = mode;
      string[] erreurs = Controler (d);
      // Per the cases: T1 refuses virement, T3 refuses espèces but takes virement, a mode without
      // a typology is refused, and no mode with no typology passes.
      Assert.Equal (erreur == null ? 0 : 1, erreurs.Length);
      if (erreur != null) {
        // The message is formatted, so only the text before the {0} placeholder is compared.
        Assert.StartsWith (erreur.Remove (erreur.IndexOf ('{')), erreurs[0]);
      }
    }

    [Theory]
    [InlineData (3, false)]
    [InlineData (4, true)]
    public void TroisLignesDePaiementAuPlus (int lignes, bool refuse) {
      EdiTVAPivot12 pivot = Exemple ();
      while (pivot.Identif.Paiements.Lignes.Count < lignes) {
        // Filler lines carry an IBAN, so only the line-count rule can fail.
        pivot.Identif.Paiements.Lignes.Add (new EdiTVAPaiement { RibIban = "FR7630006000011234567890189" });
      }
      EdiTvaDeclaration d = Ouvrir (pivot);
      Assert.Equal (refuse, Controler (d).Contains (EdiTvaResourceErr.ErrNbItemPrelev));
      // When four lines are refused, the saved pivot keeps no payment lines at all; with three, it
      // keeps all three.
      Assert.Equal (refuse ? 0 : lignes, Resultat (d).Identif.Paiements.Lignes.Count);
    }

    [Theory]
    [InlineData ("FR12345678901" + "00027", "FR12345678901", "34567890100027")]
    [InlineData ("FR1234567890100027X", "FR44732829320", SIRET)]
    public void UnIntracomSiretDe18CaracteresSePartage (string saisie, string intracom, string siret) {
      EdiTvaDeclaration d = Ouvrir (Exemple ());
      // An 18-character entry splits into its first 13 characters as the intracom number
      // (FR12345678901) and its last 14 as the SIRET (34567890100027). The 19-character entry
      // leaves both of the sample's values in place.
      d.IntracomSiret = saisie;
      Controler (d);
      EdiTVARedevable redevable = Resultat (d).Identif.Redevable;
      Assert.Equal (new[] { intracom, siret }, new[] { redevable.TVAIntracom, redevable.SIRET });
    }

    [Fact]
    public void LaDateDeRedressementEstLueOuRefusee () {
      EdiTvaDeclaration d = Ouvrir (Exemple ());
      d.DateRedressement = "15/03/2026";
      Assert.Empty (Controler (d));
      // A readable date is stored in the redevable's DateRedressement.
      Assert.Equal (new DateTime (2026, 3, 15), Resultat (d).Identif.Redevable.DateRedressement);

      d = Ouvrir (Exemple ());
      d.DateRedressement = "31/02/2026";
      // February 31 does not exist: the single error quotes the text, and the field is emptied.
      Assert.Contains ("(31/02/2026)", Controler (d).Single ());
      Assert.Equal ("", d.DateRedressement);
    }

    [Theory]
    [InlineData ("15/03/2026", "15/03/2026", false)]
    [InlineData ("15/03/1999", "10/01/2026", false)]
    [InlineData ("15/13/2026", "10/01/2026", true)]
    [InlineData ("", "", false)]
    public void LaDateDeCessationSansLa3519 (string saisie, string dateCession, bool refuse) {
      EdiTVAPivot12 pivot = Exemple ();
      // The sample's cessation date becomes 10/01/2026. Per the cases, a readable 2026 entry
      // replaces it, the 1999 one leaves it unchanged without an error, an unreadable one is an
      // error, and an empty entry clears it.
      pivot.Identif.DateCession = "10/01/2026";
      EdiTvaDeclaration d = Ouvrir (pivot);
      d.DateCessationComplementaire = saisie;
      Assert.Equal (refuse, Controler (d).Any (e => e.StartsWith ("Date de cessation")));
      Assert.Equal (dateCession, Resultat (d).Identif.DateCession);
    }

    [Theory]
    [InlineData ("FG", null, EdiTvaResourceErr.ErrAucunMontantRembourser)]
    [InlineData ("DH", "Nom", EdiTvaResourceErr.ErrInfoDemandeurObligatoire)]
    [InlineData ("DH", "Ville", EdiTvaResourceErr.ErrLieuDemandeRembObligatoire)]
    [InlineData ("DH", null, null)]
    [InlineData (null, null, EdiTvaResourceErr.Empty3519)]
    public void LesReglesDeLa3519Seule (string ligne, string videChamp, string erreur) {
      EdiTVAPivot12 pivot = Exemple ();
      pivot.Formulaires.Liste.Clear ();
      // Only a 3519 (DA) form is left, with at most one line of 100 under the given code.
      IEdiTVAFormulaire2 da = pivot.Formulaires.AddNew (EdiTVAFormulaireType.TVAFORM_DA);
      if (ligne != null) {
        da.Zones.Add (new EdiTVAZone { Code = ligne, Valeur = 100 });
      }
      EdiTvaDeclaration d = Ouvrir (pivot);
      if (videChamp == "Nom") {
        d.Identif.Remboursement.Nom = "";
      }
      if (videChamp == "Ville") {
        d.Identif.Remboursement.Ville = "";
      }
      // Une 3519 vide est élaguée : seul le mode remboursement seul choisi la contrôle encore.
      d.Declaration3519Seul = ligne == null;
      Assert.Equal (erreur == null ? new string[0] : new[] { erreur }, Controler (d));
      // The control is expected to turn the 3519-only mode on even where the test set it off,
      // since the 3519 is the only form.
      Assert.True (d.Declaration3519Seul);
    }

    [Fact]
    public void LeRemboursementSeulNeGardeQueLa3519 () {
      EdiTvaDeclaration d = Ouvrir (Exemple ());
      // JB 300 on the CA3 becomes the 3519's refund: the re-read holds no CA3 and a Remboursement
      // of 300.
      d.Form ("3310CA3").Taxe ("JB").Valeur = 300;
      d.Declaration3519Seul = true;
      Assert.Empty (Controler (d));
      EdiTVAPivot12 resultat = Resultat (d);
      Assert.Equal ((int)EdiTVATypeRemboursement.RemboursementSeul, resultat.RemboursementSeul);
      EdiTvaDeclaration relue = Ouvrir (resultat);
      Assert.Equal (new[] { false, true }, new[] { relue.Contains ("3310CA3"), relue.Contains ("3519") });
      Assert.Equal (300, relue.Remboursement);
    }

    [Fact]
    public void UneAnnexe3310SansCA3EstRefusee () {
      EdiTvaDeclaration d = Ouvrir (Exemple ());
      d.Form ("3310A").Taxe ("FX").Valeur = 10;
      // The annex is accepted while the CA3 carries amounts.
      Assert.Empty (Controler (d));

      d = Ouvrir (Exemple ());
      d.Form ("3310A").Taxe ("FX").Valeur = 10;
      d.Form ("3310CA3").Taxe ("GH").Valeur = 0;
      d.Form ("3310CA3").Taxe ("HG").Valeur = 0;
      d.Form ("3310CA3").Taxe ("KB").Valeur = 0;
      // With GH, HG and KB at 0, the CA3 counts as unfilled, so the annex alone is refused.
      Assert.Equal (new[] { EdiTvaResourceErr.ErrAnnexe3310Saisie }, Controler (d));
    }

    [Fact]
    public void UnePeriodeIllisibleEstUneErreurDuControle () {
      EdiTvaDeclaration d = Ouvrir (Exemple ());
      d.Identif.PeriodeFin = "15/11/2026";
      Assert.Empty (Controler (d));
      Assert.Equal (new DateTime (2026, 11, 15), Resultat (d).Identif.Periode.Fin);

      d = Ouvrir (Exemple ());
      d.Identif.PeriodeDebut = "31/11/2026";
      // November has 30 days, so this date cannot be read and is the only error.
      Assert.Contains ("(31/11/2026)", Controler (d).Single ());
    }

    [Fact]
    public void LesErreursDeLaValidationEdiRejoignentLaListe () {
      EdiTVAPivot12 pivot = Exemple ();
      // A 13-digit SIRET breaks the 14-digit rule. It is the only error, and the global message is
      // set as well.
      pivot.Identif.Redevable.SIRET = "7328293200007";
      EdiTvaDeclaration d = Ouvrir (pivot);
      UbiErrorContainer errors = new UbiErrorContainer ();
      d.ControlDeclaration (errors);
      Assert.Contains ("14 chiffres", errors.Errors.Single ().Message);
      Assert.Equal (EdiTvaResourceErr.ErrorOnValidate, errors.GlobalMessage);
    }

    [Fact]
    public void OuvrirEnregistreLOgaDuPivotPourLeClient () {
      Ouvrir (AvecOga (Exemple ()));
      EdiTvaOgaUsed oga = OgaDuClient (SIRET);
      // The mapping is NumeroReference to NumeroOga, Designation to Nom, Identifiant to SirenOga,
      // Reference2 to ReferenceInterne, and the street number 7 to the text "7".
      Assert.Equal (new[] { "OGA-123", "OGA du Rhône", "quai Perrache", "Lyon Cedex", "7", "69286", "123456789", "REF-9" },
                    new[] { oga.NumeroOga, oga.Nom, oga.Voie, oga.Ville, oga.NumeroVoie, oga.CodePostal, oga.SirenOga, oga.ReferenceInterne });
    }

    [Fact]
    public void LaDeclarationSuivanteDuClientReprendSonOga () {
      Ouvrir (AvecOga (Exemple ()));
      // The second opening has no OGA in its pivot, so it takes the client's row stored by the
      // first one; the saved recipient is of type OG.
      EdiTvaDeclaration d = Ouvrir (Exemple ());
      Assert.True (d.DeclarationOga);
      Assert.Empty (Controler (d));
      EdiTVADestinataire oga = Resultat (d).DestinataireOGA;
      Assert.Equal (new object[] { "OGA du Rhône", "OGA-123", "REF-9", "123456789", 7, EdiTVAOrganismeType.OG },
                    new object[] { oga.Designation, oga.NumeroReference, oga.Reference2, oga.Identifiant, oga.Adresse.Numero, oga.TypeOrganisme });
    }

    [Fact]
    public void UneDeclarationSansOgaVideCeluiDuClient () {
      EdiTvaDeclaration d = Ouvrir (AvecOga (Exemple ()));
      // Turning the OGA off empties the stored row's name and leaves the saved pivot with no OGA
      // designation.
      d.DeclarationOga = false;
      Assert.Empty (Controler (d));
      Assert.Equal ("", OgaDuClient (SIRET).Nom);
      Assert.Null (Resultat (d).DestinataireOGA.Designation);
    }

    [Fact]
    public void LeModeConsolideNeTientPasLaTable () {
      // The instance is shared by all tests, so the finally block restores Autonome for the tests
      // that use the table.
      ServiceCapabilities.Instance.OpCoCode = ServiceOpCoCodeEnum.OperationalCustomerServices;
      try {
        EdiTvaDeclaration d = Ouvrir (AvecOga (Exemple ()));
        Assert.Empty (Controler (d));
        // In consolidated mode no row is ever written, so the lookup returns null.
        Assert.Null (OgaDuClient (SIRET));
      }
      finally {
        ServiceCapabilities.Instance.OpCoCode = ServiceOpCoCodeEnum.Autonome;
      }
    }
  }
}
