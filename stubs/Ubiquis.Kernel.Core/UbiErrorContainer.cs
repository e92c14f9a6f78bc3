// Stand-in for the kernel library Ubiquis.Kernel.Core, which can't be had here: the error list
// that a control fills, with only the members that the program calls.
namespace Ubiquis.Kernel.Core {
  using System.Collections.Generic;

  ///<summary>Une erreur de saisie ou de contrôle.</summary>
  public class UbiError {
    public UbiError (string message) {
      Message = message;
    }

    public string Message { get; private set; }
  }

  ///<summary>Liste des erreurs d'un contrôle, avec son message global.</summary>
  public class UbiErrorContainer {
    private List<UbiError> _errors = new List<UbiError> ();

    ///<summary>Ajoute une erreur ; la source et le champ ne sont pas gardés.</summary>
    public void AddError (object source, string field, string message) {
      Add (new UbiError (message));
    }

    public void Add (UbiError error) {
      _errors.Add (error);
    }

    public int ErrorCount {
      get {
        return _errors.Count;
      }
    }

    public IList<UbiError> Errors {
      get {
        return _errors;
      }
    }

    public string GlobalMessage { get; set; }
  }
}
