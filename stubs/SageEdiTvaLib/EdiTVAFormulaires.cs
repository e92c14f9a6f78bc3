// Stand-in for SageEdiTvaLib, the EDI-TVA pivot library (a Windows COM library that can't be had
// here): the forms of a pivot and their lines (zones).
namespace SageEdiTvaLib {
  using System.Collections.Generic;
  using System.Xml.Serialization;

  public enum EdiTVAFormulaireType {
    TVAFORM_CA3, TVAFORM_CA3310, TVAFORM_CA10, TVAFORM_CA12SD, TVAFORM_CA12, TVAFORM_CA12E,
    TVAFORM_CA12BIS, TVAFORM_CA12A, TVAFORM_DA, TVAFORM_INTRACOMCABINE
  }

  ///<summary>Un formulaire : son type et ses lignes.</summary>
  public interface IEdiTVAFormulaire2 {
    EdiTVAFormulaireType Type { get; }
    List<EdiTVAZone> Zones { get; }
  }

  public class EdiTVAFormulaire : IEdiTVAFormulaire2 {
    public EdiTVAFormulaireType Type { get; set; }

    [XmlElement ("Zone")]
    public List<EdiTVAZone> Zones { get; set; } = new List<EdiTVAZone> ();
  }

  ///<summary>Ligne d'un formulaire : son code, son montant, sa case cochée.</summary>
  public class EdiTVAZone {
    [XmlAttribute] public string Code;
    [XmlAttribute] public double Valeur;
    [XmlAttribute] public bool   Coche;
  }

  ///<summary>Formulaires du pivot, indexés à partir de 1.</summary>
  public class EdiTVAFormulaires {
    [XmlElement ("Formulaire")]
    public List<EdiTVAFormulaire> Liste = new List<EdiTVAFormulaire> ();

    public int Count {
      get {
        return Liste.Count;
      }
    }

    public IEdiTVAFormulaire2 this[int i] {
      get {
        return Liste[i - 1];
      }
    }

    public IEdiTVAFormulaire2 AddNew (EdiTVAFormulaireType type) {
      EdiTVAFormulaire formulaire = new EdiTVAFormulaire { Type = type };
      Liste.Add (formulaire);
      return formulaire;
    }

    ///<summary>Le formulaire de ce type, null quand il manque.</summary>
    public IEdiTVAFormulaire2 get_Formulaire (EdiTVAFormulaireType type) {
      return Liste.Find (f => f.Type == type);
    }
  }
}
