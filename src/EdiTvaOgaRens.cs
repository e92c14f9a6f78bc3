namespace Eai.Services.Declarations.Model.Declaration {
  using System;
  using SageEdiTvaLib;

  ///<summary>Renseignements sur l'OGA destinataire de la déclaration.</summary>
  public class EdiTvaOgaRens {
    ///<summary>Reprend l'adresse de l'OGA du pivot ; la déclaration reprend le reste.</summary>
    public EdiTvaOgaRens (EdiTVADestinataire oga) {
      Adresse = new EdiTvaOgaAdresse ();
      Adresse.Numero     = oga.Adresse.Numero == 0 ? "" : oga.Adresse.Numero.ToString ();
      Adresse.Voie       = oga.Adresse.Voie;
      Adresse.CodePostal = oga.Adresse.CodePostal;
      Adresse.Ville      = oga.Adresse.Ville;
    }

    public string Nom { get; set; }

    public string NumeroOga { get; set; }

    public string ReferenceInterne { get; set; }

    public string SirenClient { get; set; }

    public string SirenOga { get; set; }

    public EdiTvaOgaAdresse Adresse { get; private set; }

    ///<summary>Écrit l'adresse dans l'OGA du pivot ; un numéro vide vaut 0.</summary>
    public void CreateToTva (EdiTVADestinataire oga) {
      oga.Adresse.Numero     = String.IsNullOrEmpty (Adresse.Numero) ? 0 : int.Parse (Adresse.Numero);
      oga.Adresse.Voie       = Adresse.Voie;
      oga.Adresse.CodePostal = Adresse.CodePostal;
      oga.Adresse.Ville      = Adresse.Ville;
    }

    ///<summary>Adresse de l'OGA, en texte.</summary>
    public class EdiTvaOgaAdresse {
      public string Numero { get; set; }

      public string Voie { get; set; }

      public string CodePostal { get; set; }

      public string Ville { get; set; }
    }
  }
}
