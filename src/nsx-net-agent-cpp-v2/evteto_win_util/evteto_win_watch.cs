using System;
using System.IO;
using System.Security.Permissions;

/* Class to watch changes to a given directory 
 * This is meant to watch changes to a directory (non-recursive)
 * and notify interested apps of newly created files. 
 */

namespace dalralin
{
   class EvtetoWatchUtil
   {
      [PermissionSet(SecurityAction.Demand, Name="FullTrust")]
         public static void monitorDir(string dirName, string exitStrings)
      {
         // Create a new FileSystemWatcher and set its properties.
         FileSystemWatcher watcher = new FileSystemWatcher(dirName);
         // Pieces are not trimmed, so "quit, stop" yields " stop". Matching is whole-line and
         // case-sensitive.
         string[] exitStringsArray = exitStrings.Split(',');
         string input;
         bool exitRequested = false;

         // Watch for newly created log files.
         watcher.NotifyFilter = NotifyFilters.FileName;
         // Only creation of *.log files directly in dirName is reported.
         watcher.Filter = "*.log";

         // Add event handlers.
         watcher.Created += new FileSystemEventHandler(OnCreated);

         // Begin watching.
         watcher.EnableRaisingEvents = true;

         // Keep watching until the invoker sends one of the exit strings.
         while( !exitRequested) {
            input = Console.ReadLine();
            // Null means stdin was closed, which ends watching just like an exit string.
            if( input == null) {
               break;
            }
            foreach (string exitStr in exitStringsArray) {
               if( String.Compare(exitStr, input) == 0) {
                  exitRequested = true;
                  break;
               }
            }
         }
         
         watcher.Dispose();
      }

      // Define the event handler.
      private static void OnCreated(object source, FileSystemEventArgs e)
      {
         // Print the name of each newly created file.
         Console.WriteLine(e.Name);
      }
   }
}
