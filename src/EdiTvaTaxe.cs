namespace Eai.Services.Declarations.Model.Declaration {
  ///<summary>Ligne (taxe) d'un formulaire.</summary>
  public class EdiTvaTaxe {
    public EdiTvaTaxe (EdiTvaForm form, string id) {
      Id = id;
    }

    ///<summary>Code de la ligne (GH, JB, DH...).</summary>
    public string Id { get; private set; }

    public double Valeur { get; set; }

    public bool Coche { get; set; }
  }
}
