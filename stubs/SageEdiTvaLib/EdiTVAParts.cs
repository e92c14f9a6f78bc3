// Stand-in for SageEdiTvaLib, the EDI-TVA pivot library (a Windows COM library that can't be had
// here): the parts of the pivot, with only the fields that the program reads or writes.
namespace SageEdiTvaLib {
  using System;
  using System.Collections.Generic;
  using System.Xml.Serialization;

  public enum EdiTVATypeRemboursement { Declaration, RemboursementSeul }

  public enum EdiTVAOrganismeType { DGI, OG }

  public enum EdiTVAScenarioType { Production, Test }

  ///<summary>Identification du redevable et de la déclaration.</summary>
  public class EdiTVAIdentif {
    public EdiTVARedevable     Redevable     = new EdiTVARedevable ();
    public EdiTVARepresentant  Representant  = new EdiTVARepresentant ();
    public EdiTVARemboursement Remboursement = new EdiTVARemboursement ();
    public EdiTVAPeriode       Periode       = new EdiTVAPeriode ();
    public EdiTVAPaiements     Paiements     = new EdiTVAPaiements ();
    public string DateCession;
    public int    SocieteFrancaise;
    public int    HorsCE;
  }

  public class EdiTVARedevable {
    public string   SIRET;
    public string   TVAIntracom;
    public string   NomSociete;
    public string   Fonction;
    public string   Representant;
    public string   EMail;
    public string   Telephone;
    public DateTime DateRedressement;
    public EdiTVAAdresse Adresse = new EdiTVAAdresse ();
  }

  public class EdiTVAAdresse {
    public int    Numero;
    public string Voie;
    public string Complement;
    public string Entree;
    public string Lieudit;
    public string CodePostal;
    public string Ville;
    public string BureauDistributeur;
    public string CodeEtendu;
    public string CodeInsee;
    public string CodePays;
    public string Pays;
  }

  public class EdiTVARepresentant {
    public string Nom;
    public string EMail;
    public string Telephone;
    public EdiTVAAdresse Adresse = new EdiTVAAdresse ();
  }

  ///<summary>Signataire de la demande de remboursement.</summary>
  public class EdiTVARemboursement {
    public string  Nom;
    public string  Qualite;
    public string  Ville;
    public EdiTVARib Rib = new EdiTVARib ();
  }

  public class EdiTVARib {
    public string Titulaire;
  }

  public class EdiTVAPeriode {
    public DateTime Debut;
    public DateTime Fin;
  }

  public class EdiTVAPaiements {
    public int PaiementImputation;
    [XmlElement ("Paiement")]
    public List<EdiTVAPaiement> Lignes = new List<EdiTVAPaiement> ();
  }

  ///<summary>Ligne de paiement ; ModePaiement : 0 aucun, 1 chèque, 2 espèces, 3 virement.</summary>
  public class EdiTVAPaiement {
    public double Montant;
    public string RibIban;
    public string RibCodeBic;
    public int    ModePaiement;
  }

  ///<summary>Destinataire de la déclaration : l'OGA, ou la DGI.</summary>
  public class EdiTVADestinataire {
    public EdiTVAOrganismeType TypeOrganisme;
    public string Designation;
    public string NumeroReference;
    public string Reference2;
    public string Identifiant;
    public EdiTVAAdresse Adresse = new EdiTVAAdresse ();
  }

  public class EdiTVAParametres {
    public EdiTVAScenarioType Scenario;
  }

  ///<summary>Rédacteur ou émetteur de la déclaration.</summary>
  public class EdiTVAPartenaire {
    public string Nom;
    public string Siret;
  }

  ///<summary>Erreurs de Validate, indexées à partir de 1.</summary>
  public class EdiTVAErrors {
    private List<EdiTVAError> _errors = new List<EdiTVAError> ();

    public int Count {
      get {
        return _errors.Count;
      }
    }

    public EdiTVAError this[int i] {
      get {
        return _errors[i - 1];
      }
    }

    internal void Add (string text) {
      _errors.Add (new EdiTVAError { Text = text });
    }
  }

  public class EdiTVAError {
    public string Text;
  }
}
