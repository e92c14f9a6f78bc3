/*
 * Copies the sender's name and SIRET out of a pivot partner when built, and writes the same two
 * values into another partner through CreateToTva.
 */
namespace Eai.Services.Declarations.Model.Declaration {
  using SageEdiTvaLib;

  ///<summary>Émetteur de la déclaration.</summary>
  public class EdiTvaEmetteur {
    private string _nom;
    private string _siret;

    public EdiTvaEmetteur (EdiTVAPartenaire emetteur) {
      _nom   = emetteur.Nom;
      _siret = emetteur.Siret;
    }

    public void CreateToTva (EdiTVAPartenaire emetteur) {
      emetteur.Nom   = _nom;
      emetteur.Siret = _siret;
    }
  }
}
