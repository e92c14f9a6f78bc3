/*
 * Runs one declaration from the command line. It loads the input XML and builds the declaration
 * with the OGA table file named by the TableOgaClients setting. It then runs the control,
 * recomputes and prints the totals, and writes the saved XML to the second path. The exit code is
 * 2 for bad usage or any exception, 1 when the control found errors, and 0 otherwise.
 */
namespace Eai.Services.Declarations.Desktop {
  using System;
  using System.Configuration;
  using System.Xml;
  using Ubiquis.Kernel.Core;
  using Eai.Services.Declarations.Model;

  ///<summary>Démarrage : EdiTva.exe &lt;declaration.xml&gt; &lt;resultat.xml&gt;.</summary>
  public static class Program {
    ///<summary>Ouvre la déclaration, la contrôle, la recalcule et enregistre le résultat ; 1 quand le contrôle trouve des erreurs.</summary>
    public static int Main (string[] args) {
      if (args.Length != 2) {
        Console.Error.WriteLine ("Usage : EdiTva.exe <declaration.xml> <resultat.xml>");
        return 2;
      }
      try {
        XmlDocument document = new XmlDocument ();
        document.Load (args[0]);
        EdiTvaDeclaration declaration = new EdiTvaDeclaration (document, new EdiDeclarationManager (ConfigurationManager.AppSettings["TableOgaClients"]));

        UbiErrorContainer errors = new UbiErrorContainer ();
        // Control errors are printed but do not stop the run: totals are still computed and the
        // result is still saved.
        declaration.ControlDeclaration (errors);
        for (int i = 0; i < errors.ErrorCount; i++) {
          Console.WriteLine ("Erreur : " + errors.Errors[i].Message);
        }
        if (errors.GlobalMessage != null) {
          Console.WriteLine (errors.GlobalMessage);
        }

        // The control does not recompute the totals, so Compute is needed before they are printed.
        declaration.Compute ();
        Console.WriteLine ("A régler : {0}", declaration.ARegler);
        Console.WriteLine ("Taxes assimilées : {0}", declaration.TaxeAssimile);
        Console.WriteLine ("A payer : {0}", declaration.APayer);
        Console.WriteLine ("Néant : {0}", declaration.Neant);
        Console.WriteLine ("Excédent : {0}", declaration.Excedent);
        Console.WriteLine ("Crédit remboursable : {0}", declaration.CreditRemboursable);
        Console.WriteLine ("Remboursement maximum : {0}", declaration.MaxRemboursement);
        Console.WriteLine ("Crédit reportable : {0}", declaration.CreditReportable);

        // Save rewrites the loaded document in place. The input and output paths may be the same
        // file, since the input was fully read by Load.
        declaration.Save (ref document);
        document.Save (args[1]);
        return errors.ErrorCount > 0 ? 1 : 0;
      }
      catch (Exception ex) {
        Console.Error.WriteLine ("EdiTva : " + ex.Message);
        return 2;
      }
    }
  }
}
