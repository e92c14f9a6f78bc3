/*
 * Keeps one row per client, keyed by SirenClient, in an XML file whose root element is OgaClients,
 * and hands out rows tied back to this manager. Every lookup and save re-reads the whole file
 * through _lire, so nothing is cached between calls. Enregistrer replaces the client's row and
 * rewrites the file. CreateTvaOgaUsed must set Manager before calling ModifyTvaOga, because that
 * method saves through Manager.
 */
namespace Eai.Services.Declarations.Model {
  using System.Collections.Generic;
  using System.IO;
  using System.Xml.Serialization;
  using Eai.Services.Declarations.Protocol;

  ///<summary>Gestionnaire des déclarations sur la table des OGA des clients, gardée dans un fichier XML.</summary>
  public class EdiDeclarationManager : IEdiDeclarationManager {
    /// <summary>
    /// Built once and shared by all instances; the root name must stay OgaClients for existing
    /// table files to read back.
    /// </summary>
    private static readonly XmlSerializer _serializer = new XmlSerializer (typeof (List<EdiTvaOgaUsed>), new XmlRootAttribute ("OgaClients"));
    private string _path;   // Fichier de la table.

    public EdiDeclarationManager (string path) {
      _path = path;
    }

    public EdiTvaOgaUsed GetTvaOgaUsedByRefClient (string refClient) {
      // Find returns the first match, or null when the file is missing or holds no row for the
      // client. Manager is internal and so never serialized, which is why it is set again on each
      // row read.
      EdiTvaOgaUsed oga = _lire ().Find (o => o.SirenClient == refClient);
      if (oga != null) {
        oga.Manager = this;
      }
      return oga;
    }

    public EdiTvaOgaUsed CreateTvaOgaUsed (string refClient, string numeroOga, string nom, string voie, string ville,
                                           string numeroVoie, string codePostal, string sirenOga, string referenceInterne) {
      EdiTvaOgaUsed oga = new EdiTvaOgaUsed ();
      oga.SirenClient = refClient;
      oga.Manager     = this;
      oga.ModifyTvaOga (numeroOga, nom, voie, ville, numeroVoie, codePostal, sirenOga, referenceInterne);
      return oga;
    }

    ///<summary>Enregistre la ligne du client à la place de l'ancienne.</summary>
    internal void Enregistrer (EdiTvaOgaUsed oga) {
      List<EdiTvaOgaUsed> table = _lire ();
      // RemoveAll drops every row of the same client, so duplicates collapse into the single row
      // added next.
      table.RemoveAll (o => o.SirenClient == oga.SirenClient);
      table.Add (oga);
      using (StreamWriter writer = new StreamWriter (_path)) {
        _serializer.Serialize (writer, table);
      }
    }

    private List<EdiTvaOgaUsed> _lire () {
      // A missing file reads as an empty table; the first Enregistrer creates it.
      if (!File.Exists (_path)) {
        return new List<EdiTvaOgaUsed> ();
      }
      using (StreamReader reader = new StreamReader (_path)) {
        return (List<EdiTvaOgaUsed>)_serializer.Deserialize (reader);
      }
    }
  }
}
