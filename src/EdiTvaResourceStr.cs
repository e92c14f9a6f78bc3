/*
 * French labels for the three payment modes and for the empty typology choice.
 */
namespace Eai.Shell.Desktop.RenderPkg.Tva {
  ///<summary>Libellés de la déclaration de TVA.</summary>
  public static class EdiTvaResourceStr {
    public const string Cheque = "chèque";
    public const string Espece = "espèces";
    public const string Virement = "virement";
    public const string SelectTypology = "choisissez une typologie";
  }
}
