// Stand-in for SageEdiTvaLib, the EDI-TVA pivot library (a Windows COM library that can't be had
// here). It keeps the pivot in an XML of its own, computes the totals from a small table of its
// own over the CA3 lines and checks three rules: it is neither the real format nor the real
// controls, only what lets the program's code run.
namespace SageEdiTvaLib {
  using System;
  using System.IO;
  using System.Reflection;
  using System.Text.RegularExpressions;
  using System.Xml;
  using System.Xml.Serialization;

  ///<summary>Document pivot d'une déclaration EDI-TVA.</summary>
  public class EdiTVAPivot12 {
    private static readonly XmlSerializer _serializer = new XmlSerializer (typeof (EdiTVAPivot12));

    public string NumDossier;
    public int    RemboursementSeul;
    public string Commentaire;
    public string AnnexeCommentaire;
    public string RemboursementCommentaire;
    public string LiquidationCommentaire;
    public int    MentionExpresse;
    public int    AnnexeMentionExpresse;
    public double Acompte;
    public double AcompteCreditExcedent;
    public int    AcompteSuspension;
    public double AcompteTVACollectee;
    public double AcompteTVADeductible;
    public double AcompteTVARemboursement;
    public EdiTVAIdentif      Identif         = new EdiTVAIdentif ();
    public EdiTVADestinataire DestinataireOGA = new EdiTVADestinataire ();
    public EdiTVADestinataire DestinataireDGI = new EdiTVADestinataire ();
    public EdiTVAParametres   Parametres      = new EdiTVAParametres ();
    public EdiTVAPartenaire   Redacteur       = new EdiTVAPartenaire ();
    public EdiTVAPartenaire   Emetteur        = new EdiTVAPartenaire ();
    public EdiTVAFormulaires  Formulaires     = new EdiTVAFormulaires ();
    [XmlIgnore]
    public EdiTVAErrors       Errors          = new EdiTVAErrors ();

    ///<summary>Lit un pivot écrit par Write2 ; nombres et dates y sont indépendants de la culture.</summary>
    public void Read (string xml) {
      object lu = _serializer.Deserialize (new StringReader (xml));
      foreach (FieldInfo field in GetType ().GetFields ()) {
        field.SetValue (this, field.GetValue (lu));
      }
    }

    ///<summary>Écrit le pivot.</summary>
    public string Write2 () {
      StringWriter sw = new StringWriter ();
      XmlSerializerNamespaces ns = new XmlSerializerNamespaces ();
      ns.Add ("", "");
      using (XmlWriter writer = XmlWriter.Create (sw, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true })) {
        _serializer.Serialize (writer, this, ns);
      }
      return sw.ToString ();
    }

    ///<summary>Montant d'une ligne d'un formulaire, 0 quand le formulaire ou la ligne manque.</summary>
    private double _zone (EdiTVAFormulaireType type, string code) {
      IEdiTVAFormulaire2 formulaire = Formulaires.get_Formulaire (type);
      EdiTVAZone zone = formulaire == null ? null : formulaire.Zones.Find (z => z.Code == code);
      return zone == null ? 0 : zone.Valeur;
    }

    ///<summary>Lignes de la CA3 : GH TVA brute due, HG TVA déductible, JB remboursement demandé, KB taxes assimilées.</summary>
    private double _ca3 (string code) {
      return _zone (EdiTVAFormulaireType.TVAFORM_CA3, code);
    }

    ///<summary>Remboursement demandé : ligne DH de la 3519.</summary>
    public double Remboursement {
      get {
        return _zone (EdiTVAFormulaireType.TVAFORM_DA, "DH");
      }
    }

    public double ComputeARegler () {
      return Math.Max (_ca3 ("GH") - _ca3 ("HG"), 0);
    }

    public double ComputeExcedent () {
      return Math.Max (_ca3 ("HG") - _ca3 ("GH"), 0);
    }

    public double ComputeTaxeAssimile () {
      return _ca3 ("KB");
    }

    public double ComputeAPayer () {
      return ComputeARegler () + ComputeTaxeAssimile ();
    }

    public double ComputeMaxRemboursement () {
      return ComputeExcedent ();
    }

    public double ComputeCreditRemboursable () {
      return Math.Min (_ca3 ("JB"), ComputeExcedent ());
    }

    public double ComputeCreditReportable () {
      return ComputeExcedent () - ComputeCreditRemboursable ();
    }

    ///<summary>1 quand aucune ligne d'aucun formulaire n'a de montant ni n'est cochée.</summary>
    public int Neant () {
      return Formulaires.Liste.TrueForAll (f => f.Zones.TrueForAll (z => z.Valeur == 0 && !z.Coche)) ? 1 : 0;
    }

    ///<summary>1 quand la CA3310 accompagne une CA3.</summary>
    public int Annexe () {
      return Formulaires.get_Formulaire (EdiTVAFormulaireType.TVAFORM_CA3310) != null
        && Formulaires.get_Formulaire (EdiTVAFormulaireType.TVAFORM_CA3) != null ? 1 : 0;
    }

    ///<summary>1 quand l'OGA destinataire a une désignation ou un identifiant.</summary>
    public int IsOGA () {
      return String.IsNullOrEmpty (DestinataireOGA.Designation) && String.IsNullOrEmpty (DestinataireOGA.Identifiant) ? 0 : 1;
    }

    ///<summary>Contrôle du pivot : 1 quand il est valide, sinon 0 et les erreurs dans Errors.</summary>
    public int Validate () {
      Errors = new EdiTVAErrors ();
      if (!Regex.IsMatch (Identif.Redevable.SIRET ?? "", @"^\d{14}$")) {
        Errors.Add ("Le SIRET du redevable (" + Identif.Redevable.SIRET + ") doit compter 14 chiffres.");
      }
      if (Identif.Periode.Debut > Identif.Periode.Fin) {
        Errors.Add ("Le début de la période est postérieur à sa fin.");
      }
      foreach (EdiTVAPaiement paiement in Identif.Paiements.Lignes) {
        if (paiement.Montant != 0 && String.IsNullOrEmpty (paiement.RibIban)) {
          Errors.Add ("Une ligne de paiement de " + paiement.Montant + " n'a pas d'IBAN.");
        }
      }
      return Errors.Count == 0 ? 1 : 0;
    }
  }
}
