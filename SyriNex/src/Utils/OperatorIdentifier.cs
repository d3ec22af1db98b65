/*
 * Holds Guid identifiers named after operators, each name paired with a Demo counterpart. The
 * class only stores these values and has no logic of its own.
 */
using System;

namespace SyriNex.Utils
{
   public static class OperatorIdentifier
   {
      public static readonly Guid RalreTia = new Guid("84966B16-A26C-4C22-98B8-D3E938313706");
      public static Guid RalreTiaDemo = new Guid("61CDC619-9373-4AB8-A050-EC64EA787CEA");
      public static readonly Guid GarleDex = new Guid("36717705-C0B5-42B5-AD5D-5DEFB00B5456");
      public static Guid GarleDexDemo = new Guid("FE1F9423-FE30-4CC0-B9CC-E30782B2E2DB");
      public static Guid GalvoFen = new Guid("e4395fca-8941-44ea-a74a-d57184dbe822");
      public static Guid GalvoFenDemo = new Guid("e4395fca-8941-44ea-a74a-d57184dbe823");
      public static Guid Jalrarex = new Guid("33bfe196-624d-4818-a0d0-3b508cb32a6d");
      public static Guid JalrarexDemo = new Guid("33bfe196-624d-4818-a0d0-3b508cb32a7d");
   }
}
