/*
 * Wraps one VAT declaration held as an XML pivot document. The constructor parses the XML through
 * EdiTVAPivot12 and builds `_forms`, a table of EdiTvaForm wrappers keyed by form code, along with
 * the identification, OGA, payment and computed-total state. Callers edit that state through the
 * properties, then call ControlDeclaration. It fills a fresh pivot from the state, collects errors
 * into a container instead of throwing, and writes the XML into `_lastXmlDocument`; when there are
 * errors it re-reads that XML through `_init` so the state matches what was written. Only
 * ControlDeclaration assigns `_lastXmlDocument`, so Compute and Save work on whatever the last
 * control wrote. Outside the customer-services operating mode, both initialisation and control
 * create or update the client's stored OGA record through the manager.
 */
namespace Eai.Services.Declarations.Desktop {
  using System;
  using System.Collections;
  using System.Windows.Forms;
  using System.Xml;
  using SageEdiTvaLib;
  using Ubiquis.Kernel.Core;
  using Eai.Shell.Desktop.RenderPkg.Tva;
  using Eai.Services.Declarations.Protocol;
  using Eai.Services.Declarations.Model;
  using Eai.Services.Declarations.Model.Declaration;
  using Eai.Shell.Model.Services;

  ///<summary>TVA Declaration, Global form.</summary>
  public class EdiTvaDeclaration {
    // -----------------------------------------------------------------------
    // -----------------------------------------------------------------------
    // Attributes :
    // -----------------------------------------------------------------------
    // -----------------------------------------------------------------------
    private const short   VERSION               = 1; // Global Form Version ...
    /// <summary>
    /// Form codes used as keys of `_forms`. `_initForms` maps each pivot form type to one of these,
    /// and callers pass them to Contains and Form.
    /// </summary>
    private const string  T3310CA3              = "3310CA3";
    private const string  T3310A                = "3310A";
    private const string  T3310TER              = "3310TER";
    private const string  T3515SD               = "3515SD";
    private const string  T3517SCA12            = "3517SCA12";
    private const string  T3517SCA12E           = "3517SCA12E";
    private const string  T3525BIS              = "3525BIS";
    private const string  T3517BCA12A           = "3517BCA12A";
    private const string  T3519                 = "3519";
    private const string  T3514                 = "3514";

    /// <summary>
    /// Substring lengths used by ControlDeclaration to split an 18-character `_intracomSiret`.
    /// Characters 0 to 12 become TVAIntracom and the last 5 become SIRET.
    /// </summary>
    private const int     SIZE_TVAINTRACOM      = 13;
    private const int     SIZE_SUBSIRET         = 5;
    private const int     SIZE_SIRET            = 14;

    /// <summary>
    /// The constructor sets this to an empty string. ControlDeclaration splits it only when its
    /// length is exactly 18; any other length leaves the identification untouched.
    /// </summary>
    private       string  _intracomSiret;                                // N° d'identification TVA + Siren - Siret
    /// <summary>
    /// Held as text so it can be edited freely. ControlDeclaration parses it back with
    /// DateTime.TryParse and reports an error if parsing fails.
    /// </summary>
    private       string  _dateRedressement;

    /// <summary>
    /// `_init` sets both cessation fields from `_identif.DateCession`. ControlDeclaration writes
    /// back only the complementary one, and only when no 3519 form is present.
    /// </summary>
    private       string    _dateCessation;             // Date de Cessation d'Activité / Date de la déclaration complémentaire.
    private       string    _dateCessationComplementaire;
    /// <summary>
    /// Maps a form code to its EdiTvaForm. `_init` rebuilds it, `_supprimeFormulaireVide` replaces
    /// it with a filtered copy, and ControlDeclaration enumerates it to fill the pivot.
    /// </summary>
    private       Hashtable _forms;                     // Liste des Formulaires pour la déclaration
    private       EdiTvaPaiements _paiements;        // Liste des paiements
    private       EdiTvaIdentif   _identif;          // Informations controle ...
    private       EdiTvaTypologie _typologie;        // Type de TVA
    private       EdiTvaOgaRens   _ogaRens;          // Informations OGA

    /// <summary>
    /// Set by callers, or by ControlDeclaration when the 3519 form is the only one left. While
    /// true, ControlDeclaration drops the 3310A and 3310CA3 forms and flags the pivot as
    /// refund-only.
    /// </summary>
    private bool  _declaration3519Seul = false;      // Declaration du formulaire 3519 sans les autres.
    /// <summary>
    /// `_init` recomputes this from whether `_ogaRens.Nom` ended up empty. ControlDeclaration
    /// combines it with the refund-only conditions to decide whether the OGA is written.
    /// </summary>
    private bool  _declarationOga      = false;      // Pour la declaration avec un OGA.

    // Tva Oga.
    private IEdiDeclarationManager _manager        = null;    // Le manager des déclarations.
    /// <summary>
    /// Stays null until `_init` or ControlDeclaration finds or creates the record. Each lookup is
    /// guarded by a null test, so a record found once is reused by later re-initialisations.
    /// </summary>
    private EdiTvaOgaUsed          _tvaOgaUsed     = null;

    // Formulaires
    private double        _remboursement           = 0;
    private string        _commentaire;
    private string        _annexeCommentaire;
    private string        _remboursementCommentaire;
    private string        _liquidationCommentaire;
    /// <summary>
    /// These public flags are also exposed through properties. The pivot stores them as 1 or 0.
    /// </summary>
    public bool           _mentionExpresse = false;
    public bool           _annexeMentionExpresse = false;

    // Calculs:
    private double _aRegler      = 0;
    private double _taxeAssimile = 0;
    private double _aPayer       = 0;
    private bool   _neant        = false;
    private double _creditRemboursable = 0;
    private double _excedent     = 0;
    private double _maxRemboursement = 0;
    private double _creditReportable = 0;

    private EdiTvaRedacteur _redacteur;
    private string          _numDossier;
    private int             _typeDestinataireDgi;
    private int             _typeScenario;
    private EdiTvaEmetteur  _emetteur;

    /// <summary>
    /// Assigned only in ControlDeclaration, each time it calls Write2. Compute and Save load their
    /// XML from this field.
    /// </summary>
    private string          _lastXmlDocument;  // Dernier Document XML de la TVA

    // -----------------------------------------------------------------------
    // Form 3514
    // -----------------------------------------------------------------------
    private double _acompte           = 0;
    private double _acompteCreditExcedent= 0;
    private bool   _acompteSuspension = false;
    private double _acompteTVACollectee= 0;
    private double _acompteTVADeductible= 0;
    private double _acompteTVARemboursement = 0;

    // -----------------------------------------------------------------------
    // -----------------------------------------------------------------------
    // In/Out
    // -----------------------------------------------------------------------
    // -----------------------------------------------------------------------
    public EdiTvaDeclaration (XmlDocument dsfXml, IEdiDeclarationManager manager) {
      _manager = manager;
      _init (dsfXml, true);
      _typologie = EdiTvaTypologie.T4;
      _intracomSiret = "";
      if (_identif != null) {
        // A date before 1 January 2000 is shown as empty. For example, DateTime.MinValue, which
        // ControlDeclaration stores for an empty date, comes back here as "".
        if (_identif.Redevable.DateRedressement < new DateTime(2000, 1, 1)) {
          _dateRedressement = "";
        }
        else {
          // ToString uses the current culture, and ControlDeclaration reads the value back with
          // DateTime.TryParse under the same culture.
          _dateRedressement = _identif.Redevable.DateRedressement.ToString ();
        }
      }
      else {
        _dateRedressement = "";
        _dateCessation               = "";
        _dateCessationComplementaire = "";
      }
    }


    public short Version {
      get {
        // Form version, fixed at 1 by the VERSION constant.
        return VERSION;
      }
    }

    public EdiTvaTypologie Typologie {
      get {
        return _typologie;
      }
      set {
        _typologie = value;
      }
    }


    public EdiTvaOgaRens OgaRens {
      get {
        return _ogaRens;
      }
      set {
        _ogaRens = value;
      }
    }

    // -----------------------------------------------------------------------
    // -----------------------------------------------------------------------
    // Privates
    // -----------------------------------------------------------------------
    // -----------------------------------------------------------------------


    ///<summary>Initialisation des formulaires de la TVA.</sumamry>
    private void _initForms (SageEdiTvaLib.EdiTVAPivot12 pivot) {
      _forms.Clear ();
      // The form collection is 1-based. Types not listed are skipped. A second form of the same
      // type makes Hashtable.Add throw, which the catch of _init logs and passes on.
      for (int i = 1; i <= pivot.Formulaires.Count; i++) {
        switch (pivot.Formulaires[i].Type) {
          case EdiTVAFormulaireType.TVAFORM_INTRACOMCABINE :
            _forms.Add (T3514, new EdiTvaForm (pivot.Formulaires[i]));
            break;
          case EdiTVAFormulaireType.TVAFORM_CA3 :
            _forms.Add (T3310CA3, new EdiTvaForm (pivot.Formulaires[i]));
            break;
          case EdiTVAFormulaireType.TVAFORM_CA3310 :
            _forms.Add (T3310A, new EdiTvaForm (pivot.Formulaires[i]));
            break;
          case EdiTVAFormulaireType.TVAFORM_CA10 :
            _forms.Add (T3310TER, new EdiTvaForm (pivot.Formulaires[i]));
            break;
          case EdiTVAFormulaireType.TVAFORM_CA12SD :
            _forms.Add (T3515SD, new EdiTvaForm (pivot.Formulaires[i]));
            break;
          case EdiTVAFormulaireType.TVAFORM_CA12 :
            _forms.Add (T3517SCA12, new EdiTvaForm (pivot.Formulaires[i]));
            break;
          case EdiTVAFormulaireType.TVAFORM_CA12E :
            _forms.Add (T3517SCA12E, new EdiTvaForm (pivot.Formulaires[i]));
            break;
          case EdiTVAFormulaireType.TVAFORM_CA12BIS:
            _forms.Add (T3525BIS, new EdiTvaForm (pivot.Formulaires[i]));
            break;
          case EdiTVAFormulaireType.TVAFORM_CA12A :
            _forms.Add (T3517BCA12A, new EdiTvaForm (pivot.Formulaires[i]));
            break;
          case EdiTVAFormulaireType.TVAFORM_DA :
            _forms.Add (T3519, new EdiTvaForm (pivot.Formulaires[i]));
            break;
          default :
            continue;
        }
      }
      // A CA3 form read without its 3310A companion gets a new empty CA3310 form, created in the
      // pivot itself and then wrapped, so the two keys always appear together after this method.
      if (Contains (T3310CA3) && !Contains (T3310A)) {
        _forms.Add (T3310A, new EdiTvaForm (pivot.Formulaires.AddNew (EdiTVAFormulaireType.TVAFORM_CA3310)));
      }
    }


    ///<summary>Initialisation de la déclaration TVA.</sumamry>
    private void _init (XmlDocument dsfXml, bool affiche) {
      // The order of steps matters. Forms are built before the DA form is added, the 3519 form
      // must exist before the JB value is copied into it, and the representative and refund
      // defaults are filled before the OGA section reads the refund quality.
      EdiTVAPivot12 pivot = null;
      try {
        pivot = new EdiTVAPivot12 ();
        _forms = new Hashtable ();


        // Any failure while reading the pivot lands in the catch below, which logs and rethrows
        // it; `_forms` is then already the new, empty table.
        pivot.Read     (dsfXml.InnerXml);    // Lecture du pivot ...


        _initForms (pivot);   // Construction des formulaires ...


        _identif            = new EdiTvaIdentif           (pivot.Identif);
        _ogaRens            = new EdiTvaOgaRens           (pivot.DestinataireOGA);
        _redacteur          = new EdiTvaRedacteur         (pivot.Redacteur);
        _numDossier         = pivot.NumDossier;
        // Enums are stored as ints here, and ControlDeclaration casts them back when it rebuilds
        // the pivot.
        _typeDestinataireDgi= (int)pivot.DestinataireDGI.TypeOrganisme;
        _typeScenario       = (int)pivot.Parametres.Scenario;
        _emetteur           = new EdiTvaEmetteur          (pivot.Emetteur);


        // A pivot whose only form is the DA form is flagged as refund-only.
        if (pivot.Formulaires.get_Formulaire(EdiTVAFormulaireType.TVAFORM_DA) != null && pivot.Formulaires.Count == 1) {
          pivot.RemboursementSeul = (int)EdiTVATypeRemboursement.RemboursementSeul;
        }

        // Without a DA form, but with any of CA3310, CA3 or CA10, a DA form is added to the pivot
        // and registered under the 3519 key. The company is also marked as French and not outside
        // the EC, in both the pivot and `_identif`. For example, a pivot holding only CA3 leaves
        // `_forms` with 3310CA3, 3310A and 3519.
        if (pivot.Formulaires.get_Formulaire(EdiTVAFormulaireType.TVAFORM_DA) == null) {
          if(pivot.Formulaires.get_Formulaire(EdiTVAFormulaireType.TVAFORM_CA3310) != null ||
            pivot.Formulaires.get_Formulaire(EdiTVAFormulaireType.TVAFORM_CA3) != null ||
            pivot.Formulaires.get_Formulaire(EdiTVAFormulaireType.TVAFORM_CA10) != null)
          { 
            pivot.Formulaires.AddNew(EdiTVAFormulaireType.TVAFORM_DA);
            pivot.Identif.SocieteFrancaise = 1;
            pivot.Identif.HorsCE = 0;
            _identif.SocieteFrancaise = true;
            _identif.HorsCE = false;
            _forms.Add(T3519, new EdiTvaForm(pivot.Formulaires.get_Formulaire(EdiTVAFormulaireType.TVAFORM_DA)));
          }
        }

        // Both cessation fields start from the same identification value.
        _dateCessation               = _identif.DateCession;
        _dateCessationComplementaire = _identif.DateCession;

        // ---------------------------------------
        // Traitement de la 3519 ???
        // ---------------------------------------
        if (_forms.ContainsKey (T3310CA3)) {
          EdiTvaForm fa = (EdiTvaForm)_forms[T3310CA3];
          if (fa != null) {
            EdiTvaTaxe t;
            if ((t = fa.Taxe ("JB")) != null) {
              // The warning box appears only on the first load, not in Compute or `_reInit`, which
              // pass false.
              if (affiche && t.Valeur != 0) {
                MessageBox.Show (EdiTvaResourceErr.WarningAttention3519ARemplir);
              }
              EdiTvaForm f519 = (EdiTvaForm)_forms[T3519];
              EdiTvaTaxe t519 = null;
              if ((t519 = (EdiTvaTaxe)f519.Taxes["DH"]) == null) {
                t519       = new EdiTvaTaxe (f519, "DH");
                t519.Valeur = t.Valeur;
                f519.AddEdiTaxe (t519);
              }
              else {
                t519.Valeur = t.Valeur;
              }
            }
          }
        }


        // -----------------------------
        // Récupérations des informations
        // provenant de l'identification
        // du client ....
        // -----------------------------
        if (String.IsNullOrEmpty (_identif.Representant.Nom) && String.IsNullOrEmpty (_identif.Representant.Adresse.Ville)) {
          _identif.Representant.Nom                   = _identif.Redevable.NomSociete;
          _identif.Representant.Adresse.Voie          = _identif.Redevable.Adresse.Voie;
          _identif.Representant.Adresse.BureauDistributeur = _identif.Redevable.Adresse.BureauDistributeur;
          _identif.Representant.Adresse.CodeEtendu    = _identif.Redevable.Adresse.CodeEtendu;
          _identif.Representant.Adresse.CodeInsee     = _identif.Redevable.Adresse.CodeInsee;
          _identif.Representant.Adresse.CodePays      = _identif.Redevable.Adresse.CodePays;
          _identif.Representant.Adresse.CodePostal    = _identif.Redevable.Adresse.CodePostal;
          _identif.Representant.Adresse.Complement    = _identif.Redevable.Adresse.Complement;
          _identif.Representant.Adresse.Entree        = _identif.Redevable.Adresse.Entree;
          _identif.Representant.Adresse.Lieudit       = _identif.Redevable.Adresse.Lieudit;
          _identif.Representant.Adresse.Numero        = _identif.Redevable.Adresse.Numero;
          _identif.Representant.Adresse.Pays          = _identif.Redevable.Adresse.Pays;
          _identif.Representant.Adresse.Ville         = _identif.Redevable.Adresse.Ville;
          _identif.Representant.Adresse.Voie          = _identif.Redevable.Adresse.Voie;

          _identif.Representant.EMail      = _identif.Redevable.EMail;
          _identif.Representant.Telephone  = _identif.Redevable.Telephone;

          if (String.IsNullOrEmpty (_identif.Remboursement.Rib.Titulaire)) {
            _identif.Remboursement.Rib.Titulaire = _identif.Redevable.NomSociete;
          }
        }

        // Period bounds are rewritten as day/month/year text from the parsed period dates.
        _identif.PeriodeDebut = _identif.Periode.Debut.ToString("dd/MM/yyyy");
        _identif.PeriodeFin = _identif.Periode.Fin.ToString("dd/MM/yyyy");
        // Each empty refund field takes a default from the taxpayer: the city from the address,
        // the name from Representant, the quality from Fonction.
        if (String.IsNullOrEmpty (_identif.Remboursement.Ville)) {
          _identif.Remboursement.Ville = _identif.Redevable.Adresse.Ville;
        }
        if (String.IsNullOrEmpty (_identif.Remboursement.Nom)) {
          _identif.Remboursement.Nom = _identif.Redevable.Representant;
        }
        // The whole OGA section below sits inside this test. It runs only when the refund quality
        // was empty on reading; otherwise the else branch further down handles the OGA.
        if (String.IsNullOrEmpty (_identif.Remboursement.Qualite)) {
          _identif.Remboursement.Qualite = _identif.Redevable.Fonction;

          if(_tvaOgaUsed == null){
            _tvaOgaUsed = _manager.GetTvaOgaUsedByRefClient(_identif.Redevable.SIRET);
          }
          // When the pivot names an OGA, its fields are copied into `_ogaRens`, with empty text
          // for missing values. A house number of 0 becomes "", so 12 becomes "12" but 0 stays
          // blank.
          if (pivot.IsOGA () > 0) {
            _ogaRens.Nom               = pivot.DestinataireOGA.Designation;
            _ogaRens.NumeroOga         = pivot.DestinataireOGA.NumeroReference;
            _ogaRens.ReferenceInterne  = pivot.DestinataireOGA.Reference2;
            _ogaRens.SirenClient       = pivot.Identif.Redevable.SIRET;
            _ogaRens.SirenOga          = pivot.DestinataireOGA.Identifiant;
            _ogaRens.Adresse.CodePostal= String.IsNullOrEmpty (pivot.DestinataireOGA.Adresse.CodePostal) ? "" : pivot.DestinataireOGA.Adresse.CodePostal;
            _ogaRens.Adresse.Numero    = pivot.DestinataireOGA.Adresse.Numero == 0 ? "" : pivot.DestinataireOGA.Adresse.Numero.ToString ();
            _ogaRens.Adresse.Ville     = String.IsNullOrEmpty (pivot.DestinataireOGA.Adresse.Ville) ? "" : pivot.DestinataireOGA.Adresse.Ville;
            _ogaRens.Adresse.Voie      = String.IsNullOrEmpty (pivot.DestinataireOGA.Adresse.Voie) ? "" : pivot.DestinataireOGA.Adresse.Voie;
        
            //Si on est pas sur un SSD alors il travail sur la base de la composition:
            if(ServiceCapabilities.Instance.OpCoCode != ServiceOpCoCodeEnum.OperationalCustomerServices)
            {
              if(_tvaOgaUsed == null){
                _tvaOgaUsed = _manager.CreateTvaOgaUsed(
                                                        pivot.Identif.Redevable.SIRET,
                                                        pivot.DestinataireOGA.NumeroReference, 
                                                        pivot.DestinataireOGA.Designation, 
                                                        pivot.DestinataireOGA.Adresse.Voie, 
                                                        pivot.DestinataireOGA.Adresse.Ville, 
                                                        pivot.DestinataireOGA.Adresse.Numero.ToString(), 
                                                        pivot.DestinataireOGA.Adresse.CodePostal, 
                                                        pivot.DestinataireOGA.Identifiant, 
                                                        pivot.DestinataireOGA.Reference2);
              }
              else
              { 
                _tvaOgaUsed.ModifyTvaOga( _ogaRens.NumeroOga,
                                          _ogaRens.Nom,
                                          _ogaRens.Adresse.Voie, 
                                          _ogaRens.Adresse.Ville, 
                                          _ogaRens.Adresse.Numero, 
                                          _ogaRens.Adresse.CodePostal, 
                                          _ogaRens.SirenOga, 
                                          _ogaRens.ReferenceInterne);
              }
            }


          } else if (pivot.RemboursementSeul != (int)EdiTVATypeRemboursement.RemboursementSeul) {//On ne cree pas de lien d'oga lors d'un remboursement seul
            if(ServiceCapabilities.Instance.OpCoCode != ServiceOpCoCodeEnum.OperationalCustomerServices)
            {
              if(_tvaOgaUsed == null){
                _tvaOgaUsed = _manager.CreateTvaOgaUsed(
                                                        pivot.Identif.Redevable.SIRET, 
                                                        "", 
                                                        "", 
                                                        "", 
                                                        "", 
                                                        "", 
                                                        "", 
                                                        "", 
                                                        "");
              }
              else if(affiche)
              {
                _ogaRens.Nom               = _tvaOgaUsed.Nom;
                _ogaRens.NumeroOga         = _tvaOgaUsed.NumeroOga;
                _ogaRens.ReferenceInterne  = _tvaOgaUsed.ReferenceInterne;
                _ogaRens.SirenClient       = _tvaOgaUsed.SirenClient;
                _ogaRens.SirenOga          = _tvaOgaUsed.SirenOga;
                _ogaRens.Adresse.CodePostal= _tvaOgaUsed.CodePostal == null ? "" : _tvaOgaUsed.CodePostal;
                _ogaRens.Adresse.Numero    = _tvaOgaUsed.NumeroVoie == null ? "" : _tvaOgaUsed.NumeroVoie;
                _ogaRens.Adresse.Ville     = _tvaOgaUsed.Ville == null ? "" : _tvaOgaUsed.Ville;
                _ogaRens.Adresse.Voie      = _tvaOgaUsed.Voie == null ? "" : _tvaOgaUsed.Voie;
              }
            }
          }


          // The OGA flag follows whether a name ended up in `_ogaRens`, whichever branch filled
          // it.
          if (String.IsNullOrEmpty (_ogaRens.Nom)) {
            DeclarationOga = false;
          }
          else {
            DeclarationOga = true;
          }
        }
        else {
          // Here the refund quality was already set. A pivot OGA is copied into `_ogaRens` but not
          // persisted. Without one, the stored record is only looked up, and DeclarationOga keeps
          // its previous value.
          if (pivot.IsOGA () > 0) {
            _ogaRens.Nom               = pivot.DestinataireOGA.Designation;
            _ogaRens.NumeroOga         = pivot.DestinataireOGA.NumeroReference;
            _ogaRens.ReferenceInterne  = pivot.DestinataireOGA.Reference2;
            _ogaRens.SirenClient       = pivot.Identif.Redevable.SIRET;
            _ogaRens.SirenOga          = pivot.DestinataireOGA.Identifiant;
            _ogaRens.Adresse.CodePostal= String.IsNullOrEmpty (pivot.DestinataireOGA.Adresse.CodePostal) ? "" : pivot.DestinataireOGA.Adresse.CodePostal;
            _ogaRens.Adresse.Numero    = pivot.DestinataireOGA.Adresse.Numero == 0 ? "" : pivot.DestinataireOGA.Adresse.Numero.ToString ();
            _ogaRens.Adresse.Ville     = String.IsNullOrEmpty (pivot.DestinataireOGA.Adresse.Ville) ? "" : pivot.DestinataireOGA.Adresse.Ville;
            _ogaRens.Adresse.Voie      = String.IsNullOrEmpty (pivot.DestinataireOGA.Adresse.Voie) ? "" : pivot.DestinataireOGA.Adresse.Voie;

            if (String.IsNullOrEmpty (_ogaRens.Nom)) {
              DeclarationOga = false;
            }
            else {
              DeclarationOga = true;
            }
          }
          else if(_tvaOgaUsed == null){
            _tvaOgaUsed = _manager.GetTvaOgaUsedByRefClient(_identif.Redevable.SIRET);
          }
        }

        // Payment lines and the refund amount come straight from the pivot.
        _paiements          = new EdiTvaPaiements (pivot);
        _remboursement      = pivot.Remboursement;

        _commentaire        = pivot.Commentaire;
        _annexeCommentaire  = pivot.AnnexeCommentaire;
        _remboursementCommentaire = pivot.RemboursementCommentaire;
        _liquidationCommentaire = pivot.LiquidationCommentaire;
        // The pivot encodes these flags as 1 for true; any other value reads as false.
        _mentionExpresse    = (pivot.MentionExpresse ==       1) ? true : false;
        _annexeMentionExpresse = (pivot.AnnexeMentionExpresse == 1) ? true : false;

        // The pivot computes these totals from the form values it has just read, so they reflect
        // the XML as loaded.
        _aRegler      = pivot.ComputeARegler ();
        _taxeAssimile = pivot.ComputeTaxeAssimile ();
        _aPayer       = pivot.ComputeAPayer ();
        _neant        = (pivot.Neant () ==      1) ? true : false;
        _creditRemboursable = pivot.ComputeCreditRemboursable ();
        _excedent     = pivot.ComputeExcedent ();
        _maxRemboursement= pivot.ComputeMaxRemboursement ();
        _creditReportable = pivot.ComputeCreditReportable ();

        // The deposit fields are read only when a 3514 form exists. Otherwise they keep their
        // previous values, which are 0 on first construction.
        if (_forms.ContainsKey (T3514)) {
          _acompte                = pivot.Acompte;
          _acompteCreditExcedent  = pivot.AcompteCreditExcedent;
          _acompteSuspension      = (pivot.AcompteSuspension == 1) ? true : false;
          _acompteTVACollectee    = pivot.AcompteTVACollectee;
          _acompteTVADeductible   = pivot.AcompteTVADeductible;
          _acompteTVARemboursement= pivot.AcompteTVARemboursement;
        }
      }
      catch (Exception ex) {
        UbiLog.Debug (ex);
        throw;
      }
    }


    ///<summary>Ré-initialisation de la déclaration TVA.</sumamry>
    private void _reInit (XmlDocument dsfXml) {
      // Display stays off, so no warning box appears and an existing stored OGA record is not
      // copied into `_ogaRens`.
      _init (dsfXml, false);
    }


    ///<summary>Supprimer un formulaire.</sumamry>
    private void _supprimeFormulaire (XmlDocument doc, string name) {
      // Looks up the node by an XPath relative to the root element and removes only the first
      // match; nothing happens when none is found.
      XmlNode node = doc.DocumentElement.SelectSingleNode (name);
      if (node != null) {
        node.ParentNode.RemoveChild (node);
      }
    }


    // -----------------------------------------------------------------------
    // -----------------------------------------------------------------------
    // Public :
    // -----------------------------------------------------------------------
    // -----------------------------------------------------------------------


    ///<summary>SIRET du client.</summary>
    public string IntracomSiret {
      get {
        return _intracomSiret;
      }
      set {
        _intracomSiret = value;
      }
    }


    ///<summary>Date du redressement.</summary>
    public string DateRedressement {
      get {
        return _dateRedressement;
      }
      set {
        _dateRedressement = value;
      }
    }


    ///<summary>Date de la cession.</summary>
    public string DateCessation {
      get {
        return _dateCessation;
      }
      set {
        _dateCessation = value;
      }
    }


    ///<summary>Verifier si un formulaire existe ou non.</sumamry>
    public bool Contains (string formName) {
      // Returns false rather than failing when `_forms` has not been built.
      return _forms != null && _forms.Contains (formName);
    }


    ///<summary>Date complementaire.</summary>
    public string DateCessationComplementaire {
      get {
        return _dateCessationComplementaire;
      }
      set {
        _dateCessationComplementaire = value;
      }
    }


    ///<summary>Accès à un formulaire donné.</summary>
    public EdiTvaForm Form (string formName) {
      // An unknown code gets a new EdiTvaForm built from null, which is stored in `_forms`, so
      // later Contains calls for that code return true. ControlDeclaration prunes it again if all
      // its taxes stay zero and unchecked.
      if (!_forms.Contains (formName)) {
        _forms.Add (formName, new EdiTvaForm (null));
      }
      return ((EdiTvaForm)(_forms[formName]));
    }


    ///<summary>Infos. Identification.</summary>
    public EdiTvaIdentif Identif {
      get {
        return _identif;
      }
    }


    ///<summary>Gestion des paiements.</summary>
    public EdiTvaPaiements Paiements {
      get {
        return _paiements;
      }
    }


    ///<summary>Effacer les tout les formulaire vide  (Aucun montant ou coché par l'utilisateur.</sumamry>
    private void _supprimeFormulaireVide () {
      // A form is kept when any of its taxes is nonzero or checked, so a form with no taxes is
      // dropped. Survivors go into a new table because a Hashtable cannot be changed while it is
      // being enumerated.
      Hashtable keeps = new Hashtable ();
      foreach (DictionaryEntry de in _forms) {
        EdiTvaForm f = (EdiTvaForm)de.Value;
        bool isForm  = false;
        foreach (DictionaryEntry de1 in f.Taxes) {
          EdiTvaTaxe t = (EdiTvaTaxe)de1.Value;
          if (t.Valeur != 0 || t.Coche) {
            isForm = true;
            break;
          }
        }
        if (isForm) {
          keeps.Add (de.Key, f);
        }
      }
      _forms = keeps;
    }

    ///<summary>Passage par le processus de contrôle externe pour vérifier la cohérence de la déclaration.</sumamry>
    internal void ControlDeclaration (UbiErrorContainer formErrors) {
      EdiTVAPivot12 pivot = new SageEdiTvaLib.EdiTVAPivot12 ();
      try {
        // Any exception raised in this first block is ignored, and control continues with whatever
        // the pivot holds at that point.
        if (_forms.ContainsKey (T3310CA3)) {
          EdiTvaForm f = (EdiTvaForm)(_forms[T3310CA3]);
          _remboursement = f.Taxe ("JB").Valeur; // ** Remboursement (3519)
          if (_forms.ContainsKey (T3519)) {
            EdiTvaForm fa = (EdiTvaForm)(_forms[T3519]);
            fa.Taxe ("DH").Valeur = _remboursement;
          }
        }

        // Pruning runs after the JB to DH copy, so a 3519 form whose only value is that copied
        // amount survives.
        _supprimeFormulaireVide ();

        // In refund-only mode both CA3 forms are removed, leaving the 3519 form and any other
        // non-empty forms.
        if (Declaration3519Seul) {
          if (_forms.ContainsKey (T3310A)) {
            _forms.Remove (T3310A);
          }
          if (_forms.ContainsKey (T3310CA3)) {
            _forms.Remove (T3310CA3);
          }
        }


        // -----------------------------
        // Récupère les taxes saisies
        // -----------------------------
        foreach (DictionaryEntry de in _forms) {
          EdiTvaForm fa = (EdiTvaForm)de.Value;
          if (fa != null) {
            fa.SetFormulaire (pivot);
          }
        }
      }
      catch { // Ne rien faire.
      }
      pivot.Commentaire = _commentaire;

      // Reused as the output target for both date parses below.
      DateTime dt = new DateTime();


      // The OGA is declared only when the flag is on, refund-only mode is off, and the pivot is
      // not a lone DA form. For example, DeclarationOga with CA3, CA3310 and DA gives true, but
      // with only DA it gives false.
      bool declareOga =   ( DeclarationOga && !Declaration3519Seul  && !(pivot.Formulaires.Count == 1 && pivot.Formulaires.get_Formulaire(EdiTVAFormulaireType.TVAFORM_DA) != null));
      
      try {


        //** Création des lignes de formulaire ...

        // Type.
        // Erreurs.

        // Si il y a un formulaire CA3 il faut remplir la page CA3310.
        if (pivot.Formulaires.get_Formulaire(EdiTVAFormulaireType.TVAFORM_CA3) != null && pivot.Formulaires.get_Formulaire(EdiTVAFormulaireType.TVAFORM_CA3310) == null) {
          pivot.Formulaires.AddNew (EdiTVAFormulaireType.TVAFORM_CA3310);
        }

        // The typology limits the payment modes. T1 and T2 reject cheque, cash and transfer; T3
        // rejects cheque and cash; T4 accepts all modes. Any other value reports a single typology
        // error if any payment line has a mode other than Aucun.
        switch (_typologie) {
          case EdiTvaTypologie.T1:
            if (_paiements.Contains (EdiTvaModePaiement.Cheque)) {
              formErrors.AddError (null, string.Empty, string.Format (EdiTvaResourceErr.BadPaymentMode, EdiTvaResourceStr.Cheque));
            }
            if (_paiements.Contains (EdiTvaModePaiement.Espece)) {
              formErrors.AddError (null, string.Empty, string.Format (EdiTvaResourceErr.BadPaymentMode, EdiTvaResourceStr.Espece));
            }
            if (_paiements.Contains (EdiTvaModePaiement.Virement)) {
              formErrors.AddError (null, string.Empty, string.Format (EdiTvaResourceErr.BadPaymentMode, EdiTvaResourceStr.Virement));
            }
            break;
          case EdiTvaTypologie.T2:
            if (_paiements.Contains (EdiTvaModePaiement.Cheque)) {
              formErrors.AddError (null, string.Empty, string.Format (EdiTvaResourceErr.BadPaymentMode, EdiTvaResourceStr.Cheque));
            }
            if (_paiements.Contains (EdiTvaModePaiement.Espece)) {
              formErrors.AddError (null, string.Empty, string.Format (EdiTvaResourceErr.BadPaymentMode, EdiTvaResourceStr.Espece));
            }
            if (_paiements.Contains (EdiTvaModePaiement.Virement)) {
              formErrors.AddError (null, string.Empty, string.Format (EdiTvaResourceErr.BadPaymentMode, EdiTvaResourceStr.Virement));
            }
            break;
          case EdiTvaTypologie.T3:
            if (_paiements.Contains (EdiTvaModePaiement.Cheque)) {
              formErrors.AddError (null, string.Empty, string.Format (EdiTvaResourceErr.BadPaymentMode, EdiTvaResourceStr.Cheque));
            }
            if (_paiements.Contains (EdiTvaModePaiement.Espece)) {
              formErrors.AddError (null, string.Empty, string.Format (EdiTvaResourceErr.BadPaymentMode, EdiTvaResourceStr.Espece));
            }
            break;
          case EdiTvaTypologie.T4:
            break;
          default:
            for (int i = 1; i <= _paiements.Count (); i++) {
              if (_paiements.Paiement (i).ModePaiement != EdiTvaModePaiement.Aucun) {
                formErrors.AddError (null, string.Empty, string.Format (EdiTvaResourceErr.BadTypology, EdiTvaResourceStr.SelectTypology));
                break;
              }
            }
            break;
        }

        // ** SIRET Client (. redevable.Siret = 14 & redevable.tvaintracom = 13)
        if (_validPaiements (formErrors)) {
          _paiements.CreateEdiPayments (pivot);
        }

        // Only an 18-character value is split. For example, 13 characters followed by 00023 stores
        // those 13 as TVAIntracom and 00023 as SIRET.
        if (_intracomSiret.Length == 18) { // Contient le SIREN + Siret, re-indique le nouveau siret ...
          _identif.Redevable.TVAIntracom = _intracomSiret.Substring (0, SIZE_TVAINTRACOM);
          _identif.Redevable.SIRET = _intracomSiret.Substring (_intracomSiret.Length - SIZE_SIRET, SIZE_SIRET);
        }

        // An empty date stores DateTime.MinValue, which the constructor shows as "". An unparsable
        // date adds an error and clears the text, but leaves the identification date as it was.
        if (!String.IsNullOrEmpty (_dateRedressement)) {
          if (DateTime.TryParse (_dateRedressement, out dt)) {
            _identif.Redevable.DateRedressement = dt;
          }
          else {
            formErrors.AddError (null, string.Empty, "Date de redressement : Format de date (" + _dateRedressement + ") incorrect (JJ/MM/AAAA).");
            _dateRedressement = "";
          }
        }
        else {
          _identif.Redevable.DateRedressement = DateTime.MinValue;
        }

        // The Hashtable indexer returns null for a missing key, so this runs only without a 3519
        // form. A parsed date with a year of 2000 or earlier is ignored without error:
        // "15/03/2000" parses but leaves DateCession unchanged.
        if (_forms[T3519] == null) {
          if (!String.IsNullOrEmpty (_dateCessationComplementaire)) {
            if (DateTime.TryParse (_dateCessationComplementaire, out dt)) {
              if (dt.Year > 2000) {
                _identif.DateCession = _dateCessationComplementaire;
              }
            }
            else {
              formErrors.AddError (null, string.Empty, "Date de cessation : Format de date (" + _dateCessationComplementaire + ") incorrect (JJ/MM/AAAA).");
              _dateCessationComplementaire = "";
            }
          }
          else {
            _identif.DateCession= "";
          }
        }

        // Identification, writer, emitter, file number, DGI recipient type and scenario are
        // written back into the pivot; the two enums are restored from their stored ints.
        _identif.CreateToTva (pivot.Identif);
        _redacteur.CreateToTva (pivot.Redacteur);
        _emetteur.CreateToTva (pivot.Emetteur);
        pivot.NumDossier = _numDossier;
        pivot.DestinataireDGI.TypeOrganisme = (EdiTVAOrganismeType)_typeDestinataireDgi;
        pivot.Parametres.Scenario = (EdiTVAScenarioType)_typeScenario;

        if (pivot.Identif != null && pivot.Identif.Paiements != null) {
          pivot.Identif.Paiements.PaiementImputation = _identif.PaiementImputation ? 1 : 0;
        }



        // The && binds tighter than ||. Refund-only mode starts when the flag is already set or
        // when the 3519 form is the only remaining form. Once set here, the flag stays true for
        // this object.
        if (Declaration3519Seul || _forms[T3519] != null && _forms.Count == 1) {
          pivot.RemboursementSeul = (int)EdiTVATypeRemboursement.RemboursementSeul;
          Declaration3519Seul = true;

          // With the flag set and every form pruned away, the empty-3519 error is reported instead
          // of running the check.
          if (_forms.Count == 0) {
            formErrors.AddError (null, string.Empty, EdiTvaResourceErr.Empty3519);
          }
          else {
            _controle3519 ((EdiTvaForm)_forms [T3519], formErrors);
          }
        }
        else {
          // Outside refund-only mode, the 3519 form is checked only for a nonzero refund. A 3310A
          // form also requires pivot.Annexe() to return 1.
          if (_remboursement != 0) {
            _controle3519 ((EdiTvaForm)_forms[T3519], formErrors);
          }
          if (_forms[T3310A] != null && pivot.Annexe () != 1) {
            formErrors.AddError (null, string.Empty, EdiTvaResourceErr.ErrAnnexe3310Saisie);
          }
        }

        // Comments and mention flags are written as text and 1/0 values.
        pivot.RemboursementCommentaire = _remboursementCommentaire;
        pivot.AnnexeCommentaire = _annexeCommentaire;
        pivot.AnnexeMentionExpresse = _annexeMentionExpresse ? 1 : 0;
        pivot.Commentaire = _commentaire;
        pivot.LiquidationCommentaire = _liquidationCommentaire;
        pivot.MentionExpresse = _mentionExpresse ? 1 : 0;

        // --------------------
        // Form 3514
        // --------------------
        pivot.Acompte                 = _acompte;
        pivot.AcompteCreditExcedent   = _acompteCreditExcedent;
        pivot.AcompteSuspension       = _acompteSuspension ? 1 : 0;
        pivot.AcompteTVACollectee     = _acompteTVACollectee;
        pivot.AcompteTVADeductible    = _acompteTVADeductible;
        pivot.AcompteTVARemboursement = _acompteTVARemboursement;

        // --------------------
        // Remplir les Oga ....
        // --------------------
        if(declareOga){
            // The OGA is written only when declareOga is true, and its organisation type
            // is forced to OG.
            _ogaRens.CreateToTva (pivot.DestinataireOGA);
            pivot.DestinataireOGA.NumeroReference = _ogaRens.NumeroOga;
            pivot.DestinataireOGA.Reference2      = _ogaRens.ReferenceInterne;
            pivot.DestinataireOGA.Identifiant     = _ogaRens.SirenOga;
            pivot.DestinataireOGA.Designation     = _ogaRens.Nom;
            pivot.DestinataireOGA.TypeOrganisme   = EdiTVAOrganismeType.OG;
        }



        // Identification errors are added to the caller's container alongside the other errors.
        if (_identif.Errors.ErrorCount > 0) {
          for (int i = 0, n = _identif.Errors.ErrorCount; i < n; i++) {
            // Remplir les erreurs .. on envoi une clone de l'erreur, pour ne pas
            // faire une asynchronisation avec les champs d'alimentation de l'erreur.
            formErrors.Add (_identif.Errors.Errors[i]);
          }
        }

        // Inmclus puis continuer à générer le XML pour visionnage du résultat
        if (formErrors.ErrorCount > 0) {
          // Even with errors, the XML is produced for display and the state is re-read from it
          // with display off. The return then skips EDI validation and the OGA store update at the
          // end.
          _lastXmlDocument = pivot.Write2 ();
          formErrors.GlobalMessage = EdiTvaResourceErr.ErrorOnValidate;
          // Relire le document Xml pour le re-synchronisé avec les fomulaire.
          XmlDocument dsfXml2 = new XmlDocument ();
          dsfXml2.InnerXml = _lastXmlDocument;
          _reInit (dsfXml2);
          return;
        }

        // The refund-only flag is set before writing and applied again to the re-read pivot, so
        // validation sees it too.
        if (Declaration3519Seul) {
          pivot.RemboursementSeul = (int)EdiTVATypeRemboursement.RemboursementSeul;
        }
        // The XML is written and read back so that Validate runs on a pivot built exactly from the
        // XML being produced.
        string document = pivot.Write2 ();
        pivot = new SageEdiTvaLib.EdiTVAPivot12 ();
        pivot.Read (document);
        if (Declaration3519Seul) {
          pivot.RemboursementSeul = (int)EdiTVATypeRemboursement.RemboursementSeul;
        }

        //Validation EDI
        System.Console.WriteLine ("AV " + document);
        // Any result other than 1 means validation failed. The pivot's error list, which is
        // 1-based, is added to formErrors, and the state is re-read from the written XML. On
        // success the XML is only stored, and the totals stay as of the last `_init`.
        if (pivot.Validate () != 1) {
          _lastXmlDocument = pivot.Write2 ();
          System.Console.WriteLine ("APE " + pivot.Write2 ());
          if (pivot.Errors != null) { // Des erreurs complémentaire lors du check dans la validation de la TVA !!
            for (int i = 1; i <= pivot.Errors.Count; i++) {
              formErrors.AddError (null, string.Empty, pivot.Errors[i].Text);
            }
          }
          // Relire le document Xml pour le re-synchronisé avec les fomulaire.
          XmlDocument dsfXml2 = new XmlDocument ();
          dsfXml2.InnerXml = _lastXmlDocument;
          _reInit (dsfXml2);
        }
        else{
          _lastXmlDocument = pivot.Write2();
        }

        
        // The global message is set when any error exists, including those added by EDI
        // validation.
        if (formErrors.ErrorCount > 0) {
          formErrors.GlobalMessage = EdiTvaResourceErr.ErrorOnValidate;
        }
      }
      catch (Exception ex) {
        // An exception becomes an error entry, and the OGA store update below still runs.
        formErrors.AddError (null, string.Empty, ex.Message);
        formErrors.GlobalMessage = EdiTvaResourceErr.ErrorOnValidate;
      }

      // -------------------------------------------------------------------------------------------------------
      // Si en mode autonome on met à jour la table des Oga client
      // On consider qu'en mode consolidé on a vérifier le carnet d'adresse.
      // Seule les Oga français sont mis à jour.
      // -------------------------------------------------------------------------------------------------------
      if(ServiceCapabilities.Instance.OpCoCode != ServiceOpCoCodeEnum.OperationalCustomerServices)
      {
        // The existing record is updated when one is held. Otherwise the record is looked up by
        // the SIRET now in the pivot, then created or updated from `_ogaRens`.
        if(declareOga){
          if (_tvaOgaUsed != null) {
            _tvaOgaUsed.ModifyTvaOga( _ogaRens.NumeroOga,
                                      _ogaRens.Nom,
                                      _ogaRens.Adresse.Voie, 
                                      _ogaRens.Adresse.Ville, 
                                      _ogaRens.Adresse.Numero, 
                                      _ogaRens.Adresse.CodePostal, 
                                      _ogaRens.SirenOga, 
                                      _ogaRens.ReferenceInterne);
          }
          else{
            _tvaOgaUsed = _manager.GetTvaOgaUsedByRefClient(pivot.Identif.Redevable.SIRET);
            if(_tvaOgaUsed == null){
              _tvaOgaUsed = _manager.CreateTvaOgaUsed(
                                                      pivot.Identif.Redevable.SIRET,
                                                      _ogaRens.NumeroOga, 
                                                      _ogaRens.Nom, 
                                                      _ogaRens.Adresse.Voie, 
                                                      _ogaRens.Adresse.Ville, 
                                                      _ogaRens.Adresse.Numero, 
                                                      _ogaRens.Adresse.CodePostal, 
                                                      _ogaRens.SirenOga, 
                                                      _ogaRens.ReferenceInterne
                                                      );
            }
            else{
              _tvaOgaUsed.ModifyTvaOga( _ogaRens.NumeroOga,
                                        _ogaRens.Nom,
                                        _ogaRens.Adresse.Voie, 
                                        _ogaRens.Adresse.Ville, 
                                        _ogaRens.Adresse.Numero, 
                                        _ogaRens.Adresse.CodePostal, 
                                        _ogaRens.SirenOga, 
                                        _ogaRens.ReferenceInterne);
            }
          }
        }
        // ---------------------------------------------------------------------------------------------------
        // Sinon, hors remboursement seul, on vide l'OGA utilisé par le client.
        // ---------------------------------------------------------------------------------------------------
        else if (!(pivot.Formulaires.Count == 1 && pivot.Formulaires.get_Formulaire(EdiTVAFormulaireType.TVAFORM_DA) != null)) {
          if (_tvaOgaUsed != null) {
            _tvaOgaUsed.ModifyTvaOga("", "", "", "", "", "", "", "");
          }
        }
      }
    }


    ///<summary>Verifier les 3519.</sumamry>
    private bool _controle3519 (EdiTvaForm fa, UbiErrorContainer formErrors) {
      // Returns true when it adds any error; a null form adds nothing and returns false. Only
      // strictly positive amounts count, so negative values are treated as absent.
      bool result = false;
      if (fa != null) {
        bool isTva = false; bool isTaxeAss = false; bool isRemb = false; bool isNoTva = false;
        foreach (DictionaryEntry de in fa.Taxes) {
          EdiTvaTaxe t = (EdiTvaTaxe)de.Value;
          if (t.Id == "FG" && t.Valeur > 0) {
            isTva = true;
          }
          if (t.Id == "DH" && t.Valeur > 0) {
            isRemb = true;
          }
          if (t.Id == "DN" && t.Valeur > 0) {
            isNoTva = true;
          }
          // && binds tighter than ||, so each code is tested with its own positive check.
          if (t.Id == "EA" && t.Valeur > 0
          || t.Id == "EB" && t.Valeur > 0
          || t.Id == "EC" && t.Valeur > 0
          || t.Id == "ED" && t.Valeur > 0
          || t.Id == "EF" && t.Valeur > 0
          || t.Id == "EG" && t.Valeur > 0
          || t.Id == "EH" && t.Valeur > 0
          || t.Id == "EI" && t.Valeur > 0
          || t.Id == "EK" && t.Valeur > 0
          || t.Id == "EL" && t.Valeur > 0
          || t.Id == "EM" && t.Valeur > 0
          || t.Id == "EN" && t.Valeur > 0
          || t.Id == "EY" && t.Valeur > 0
          || t.Id == "EZ" && t.Valeur > 0
          || t.Id == "FA" && t.Valeur > 0
          || t.Id == "FB" && t.Valeur > 0
          || t.Id == "FD" && t.Valeur > 0
          || t.Id == "FF" && t.Valeur > 0
          ) {
            isTaxeAss = true;
          }
        }
        // For example, FG = 200 with DN and every listed code at 0 adds the no-amount error.
        // Because FG is positive, the applicant name, quality and city checks below also run.
        if (isTva && !isNoTva && !isTaxeAss) {
          formErrors.AddError (null, string.Empty, EdiTvaResourceErr.ErrAucunMontantRembourser);
          result = true;
        }
        // ------------------------------
        // Sur les TVA collecté ou indue: Contrôle la quotité des déclarants.
        // ------------------------------
        if (isNoTva || isTva || isRemb) {
          if (String.IsNullOrEmpty (_identif.Remboursement.Nom) || String.IsNullOrEmpty (_identif.Remboursement.Qualite)) {
            formErrors.AddError (null, string.Empty, EdiTvaResourceErr.ErrInfoDemandeurObligatoire);
            result = true;
          }
          if (String.IsNullOrEmpty (_identif.Remboursement.Ville)) {
            formErrors.AddError (null, string.Empty, EdiTvaResourceErr.ErrLieuDemandeRembObligatoire);
            result = true;
          }
        }
      }
      return result;
    }


    ///<summary>Vérifier si le nombre d'item du prélèvement.</summary>
    private bool _validPaiements (UbiErrorContainer formErrors) {
      // A line counts as used when it has a positive amount, an IBAN or a BIC. Four lines, one of
      // them holding only a BIC, make four and trigger the error.
      EdiTvaPaiement vp = null; int countPaiements = 0; bool result = true;
      for (int i = 1; i <= _paiements.Count (); i++) {
        vp = _paiements.Paiement (i);
        if (vp.Montant > 0 || !string.IsNullOrEmpty (vp.RibIban) || !string.IsNullOrEmpty (vp.RibCodeBic)) {
          countPaiements += 1;
        }
      }
      if (countPaiements > 3) {
        formErrors.AddError (null, string.Empty, EdiTvaResourceErr.ErrNbItemPrelev);
        result = false;
      }
      return result;
    }


    ///<summary>Complete les formulaires</summary>
    internal void Compute () {
      // Re-reads `_lastXmlDocument` with display off, refreshing forms, totals and identification
      // from the last generated XML.
      XmlDocument dsfXml = new XmlDocument ();
      dsfXml.LoadXml (_lastXmlDocument);

      _init (dsfXml, false);
    }

    ///<summary>Recupère un clone du document du XML.</sumamry>
    internal void Save (ref XmlDocument dsfXml) {
      // Replaces the content of the caller's document with the last generated XML. The reference
      // is not reassigned, so the caller must pass an existing instance.
      dsfXml.LoadXml(_lastXmlDocument);
    }

    ///<summary>Liquidation directe.</summary>
    public double Remboursement {
      // ControlDeclaration overwrites this value from taxe JB whenever a 3310CA3 form exists.
      get {
        return _remboursement;
      }
      set {
        _remboursement = value;
      }
    }

    ///<summary>Commentaire.</summary>
    public string Commentaire {
      get {
        Console.Write("ET COMMENTAIRE " + _commentaire);
        return _commentaire;
      }
      set {

        Console.Write("SET COMMENTAIRE " + value);
        _commentaire = value;
      }
    }

    ///<summary>Commentaire Annexe.</summary>
    public string AnnexeCommentaire {
      get {
        return _annexeCommentaire;
      }
      set {
        _annexeCommentaire = value;
      }
    }

    ///<summary>Commentaire Remboursement.</summary>
    public string RemboursementCommentaire {
      get {
        Console.Write("ET RemboursementCommentaire " + _remboursementCommentaire);
        return _remboursementCommentaire;
      }
      set {
        Console.Write("SET RemboursementCommentaire " + value);
        _remboursementCommentaire = value;
      }
    }


    ///<summary>Commentaire sur la liquidation.</summary>
    public string LiquidationCommentaire {
      get {
        return _liquidationCommentaire;
      }
      set {
        _liquidationCommentaire = value;
      }
    }

    ///<summary>Indique que la participation à la lutte contre al fraude n'est pas à payer.</summary>
    public bool MentionExpresse {
      get {
        return _mentionExpresse;
      }
      set {
        _mentionExpresse = value;
      }
    }

    ///<summary>Indique que dans l'annexe, la participation à la lutte contre al fraude n'est pas à payer.</summary>
    public bool AnnexeMentionExpresse {
      get {
        return _annexeMentionExpresse;
      }
      set {
        _annexeMentionExpresse = value;
      }
    }

    ///<summary>Is Oga.</summary>
    public bool DeclarationOga {
      // `_init` recomputes this only on some paths, so a value set here can be replaced by the
      // next re-initialisation.
      get {
        return _declarationOga;
      }
      set {
        _declarationOga = value;
      }
    }

    ///<summary>Declaration 3519 Seul.</summary>
    public bool Declaration3519Seul {
      // ControlDeclaration may set this to true but never resets it to false.
      get {
        return _declaration3519Seul;
      }
      set {
        _declaration3519Seul = value;
      }
    }

    ///<summary>Montant à régler.</sumamry>
    public double ARegler {
      // Read-only: it is refreshed only when `_init` runs again.
      get {
        return _aRegler;
      }
    }
    ///<summary>Taxe Assimilées.</sumamry>
    public double TaxeAssimile {
      get {
        return _taxeAssimile;
      }
    }

    ///<summary>Montant à régler.</sumamry>
    public double APayer {
      get {
        return _aPayer;
      }
    }

    ///<summary>Indique si à zero..</sumamry>
    public bool Neant {
      // True when pivot.Neant() returned 1 at the last `_init`.
      get {
        return _neant;
      }
    }

    ///<summary>Crédit remboursable.</sumamry>
    public double CreditRemboursable {
      get {
        return _creditRemboursable;
      }
    }

    ///<summary>Excédent.</sumamry>
    public double Excedent {
      get {
        return _excedent;
      }
    }

    ///<summary>Max de remboursement.</sumamry>
    public double MaxRemboursement {
      get {
        return _maxRemboursement;
      }
    }


    ///<summary>Restitution crédit taxes anterieures.</sumamry>
    public double CreditReportable {
      get {
        return _creditReportable;
      }
    }


    ///<summary>Form 3514  - Montant Acompte.</sumamry>
    public double Acompte {
      // ControlDeclaration writes this deposit value into every pivot it builds, with or without a
      // 3514 form.
      get {
        return _acompte;
      }
      set {
        _acompte = value;
      }
    }

    ///<summary>Form 3514 -  Acompte Crédit Excédent.</sumamry>
    public double AcompteCreditExcedent {
      get {
        return _acompteCreditExcedent;
      }
      set {
        _acompteCreditExcedent = value;
      }
    }

    ///<summary>Form 3514  - AcompteSuspension.</sumamry>
    public bool AcompteSuspension {
      get {
        return _acompteSuspension;
      }
      set {
        _acompteSuspension = value;
      }
    }

    ///<summary>Form 3514  - AcompteTVACollectee.</sumamry>
    public double AcompteTVACollectee {
      get {
        return _acompteTVACollectee;
      }
      set {
        _acompteTVACollectee = value;
      }
    }

    ///<summary>Form 3514  - AcompteTVADeductible.</sumamry>
    public double AcompteTVADeductible {
      get {
        return _acompteTVADeductible;
      }
      set {
        _acompteTVADeductible = value;
      }
    }

    ///<summary>Form 3514  - AcompteTVARemboursement.</sumamry>
    public double AcompteTVARemboursement {
      get {
        return _acompteTVARemboursement;
      }
      set {
        _acompteTVARemboursement = value;
      }
    }
  }
}
