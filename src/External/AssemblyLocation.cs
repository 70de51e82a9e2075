/*
 * Enum with three values naming where an external assembly is located.
 */
namespace Gardatra.DataView.External
{
  public enum AssemblyLocation
  {
    Gac,
    GardatraModule,
    AbsolutePath,
  }
}
