/*
 * Copies the writer's name and SIRET out of a pivot partner when built, and writes the same two
 * values into another partner through CreateToTva.
 */
namespace Eai.Services.Declarations.Model.Declaration {
  using SageEdiTvaLib;

  ///<summary>Rédacteur de la déclaration.</summary>
  public class EdiTvaRedacteur {
    private string _nom;
    private string _siret;

    public EdiTvaRedacteur (EdiTVAPartenaire redacteur) {
      _nom   = redacteur.Nom;
      _siret = redacteur.Siret;
    }

    public void CreateToTva (EdiTVAPartenaire redacteur) {
      redacteur.Nom   = _nom;
      redacteur.Siret = _siret;
    }
  }
}
