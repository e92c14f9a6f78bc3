namespace Eai.Services.Declarations.Protocol {
  using Eai.Services.Declarations.Model;

  ///<summary>Gestionnaire des déclarations : la table des OGA utilisés par les clients.</summary>
  public interface IEdiDeclarationManager {
    ///<summary>L'OGA utilisé par le client (son SIRET), null quand il n'en a pas.</summary>
    EdiTvaOgaUsed GetTvaOgaUsedByRefClient (string refClient);

    ///<summary>Crée l'OGA utilisé par le client.</summary>
    EdiTvaOgaUsed CreateTvaOgaUsed (string refClient, string numeroOga, string nom, string voie, string ville,
                                    string numeroVoie, string codePostal, string sirenOga, string referenceInterne);
  }
}
