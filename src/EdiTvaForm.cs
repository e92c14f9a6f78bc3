namespace Eai.Services.Declarations.Model.Declaration {
  using System.Collections;
  using SageEdiTvaLib;

  ///<summary>Formulaire de la déclaration et ses lignes.</summary>
  public class EdiTvaForm {
    private IEdiTVAFormulaire2 _formulaire;            // null : formulaire sans type
    private Hashtable          _taxes = new Hashtable (); // Code -> EdiTvaTaxe

    public EdiTvaForm (IEdiTVAFormulaire2 formulaire) {
      _formulaire = formulaire;
      if (formulaire != null) {
        foreach (EdiTVAZone zone in formulaire.Zones) {
          EdiTvaTaxe t = new EdiTvaTaxe (this, zone.Code);
          t.Valeur = zone.Valeur;
          t.Coche  = zone.Coche;
          AddEdiTaxe (t);
        }
      }
    }

    public Hashtable Taxes {
      get {
        return _taxes;
      }
    }

    ///<summary>Accès à une ligne : une ligne absente est créée vide.</summary>
    public EdiTvaTaxe Taxe (string code) {
      if (!_taxes.Contains (code)) {
        AddEdiTaxe (new EdiTvaTaxe (this, code));
      }
      return (EdiTvaTaxe)_taxes[code];
    }

    public void AddEdiTaxe (EdiTvaTaxe taxe) {
      _taxes[taxe.Id] = taxe;
    }

    ///<summary>Ajoute au pivot un formulaire de ce type avec toutes ses lignes.</summary>
    public void SetFormulaire (EdiTVAPivot12 pivot) {
      if (_formulaire == null) {
        return;
      }
      IEdiTVAFormulaire2 formulaire = pivot.Formulaires.AddNew (_formulaire.Type);
      foreach (EdiTvaTaxe t in _taxes.Values) {
        formulaire.Zones.Add (new EdiTVAZone { Code = t.Id, Valeur = t.Valeur, Coche = t.Coche });
      }
    }
  }
}
