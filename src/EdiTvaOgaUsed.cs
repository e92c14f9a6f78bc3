namespace Eai.Services.Declarations.Model {
  ///<summary>OGA utilisé par un client, ligne de la table des OGA des clients.</summary>
  public class EdiTvaOgaUsed {
    internal EdiDeclarationManager Manager; // La table où la ligne est enregistrée.

    ///<summary>Le client (son SIRET).</summary>
    public string SirenClient { get; set; }

    public string NumeroOga { get; set; }

    public string Nom { get; set; }

    public string Voie { get; set; }

    public string Ville { get; set; }

    public string NumeroVoie { get; set; }

    public string CodePostal { get; set; }

    public string SirenOga { get; set; }

    public string ReferenceInterne { get; set; }

    ///<summary>Modifie l'OGA du client et l'enregistre dans la table.</summary>
    public void ModifyTvaOga (string numeroOga, string nom, string voie, string ville, string numeroVoie,
                              string codePostal, string sirenOga, string referenceInterne) {
      NumeroOga        = numeroOga;
      Nom              = nom;
      Voie             = voie;
      Ville            = ville;
      NumeroVoie       = numeroVoie;
      CodePostal       = codePostal;
      SirenOga         = sirenOga;
      ReferenceInterne = referenceInterne;
      Manager.Enregistrer (this);
    }
  }
}
