/*
 * Declares an empty single-threaded-apartment entry point that returns at once.
 */
using System;

namespace ProcessTools {
   public static class Program {
      [STAThread] static void Main(){ }
   }
}
