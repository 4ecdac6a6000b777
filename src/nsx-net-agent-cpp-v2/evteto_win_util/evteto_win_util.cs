/*
 * Command-line entry point: the first argument selects an action by matching the command words in
 * EvtetoRegUtil, and each action prints its result to standard output. Registry lookups print an
 * empty line when a key or value is missing, the SRM log path is read from an XML config under the
 * install path, and watch-dir and decompress pass their next two arguments to the other helpers.
 * Main returns 0 on success and 1 for missing or unknown arguments or any exception, which it
 * prints.
 */
using System;
using System.Net;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Xml;
using System.IO.Compression;

namespace dalralin {
   class EvtetoUtil {
      static void PrintHelp()
      {
         Console.WriteLine(
            "Usage: evteto-winutil.exe <"+
            EvtetoRegUtil.STR_CMD_PRINT_REGISTRY_ALL + " | "+
            EvtetoRegUtil.STR_CMD_PRINT_VC_INSTPATH + " | " +
            EvtetoRegUtil.STR_CMD_PRINT_SRM_INSTPATH + " | " +
            EvtetoRegUtil.STR_CMD_PRINT_SRM_LOGSPATH + " | " +
            EvtetoRegUtil.STR_CMD_WATCH_DIR + " <dirname> \"<exit-key strings (comma sep)>\" | " +
            EvtetoRegUtil.STR_CMD_DECOMPRESS_FILE + " <src-file> <dest-file> | " +
            EvtetoRegUtil.STR_CMD_PRINT_HOST_NET_DETAILS + ">");
      }
    
      /// <summary>
      /// Returns "" when the install path is empty or anything fails, such as a missing config file
      /// or a missing /Config/log/directory node, where logDirNode is null and the exception is
      /// caught below.
      /// </summary>
      static string GetSRMLogPath() {
         try {
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(
               EvtetoRegUtil.EVTETO_ROOTKEY_SRM_PATH);
            string installPath = EvtetoRegUtil.GetKeyValue(regKey,
               EvtetoRegUtil.STR_INSTALL_PATH);
            if( !installPath.Equals("")) {
               XmlDocument srmXmlDoc = new XmlDocument();
               srmXmlDoc.Load(installPath+@"\config\evteto-dr.xml");
               XmlNode logDirNode = srmXmlDoc.SelectSingleNode("/Config/log/directory");
               return logDirNode.InnerText;
            }
         } catch (Exception e) {
            Console.Error.WriteLine(e.ToString());
         }
         return "";
      }

   
      // get various registry values.
      public static int Main(string[] args) {
         try {
            if( args.Length <= 0) {
               PrintHelp();
               return 1;
            }

            // IndexOf(...) == 0 means args[0] starts with the command word, so trailing text such
            // as "print-registry-x" still matches.
            if( args[0].IndexOf(EvtetoRegUtil.STR_CMD_PRINT_REGISTRY_ALL) == 0) {
               return EvtetoRegUtil.PrintVMWRegValues();
            } else if( args[0].IndexOf(EvtetoRegUtil.STR_CMD_PRINT_VC_INSTPATH) == 0) {
               RegistryKey regKey = Registry.LocalMachine.OpenSubKey(
                  EvtetoRegUtil.EVTETO_ROOTKEY_VC_PATH);         
               EvtetoRegUtil.PrintKeyValue(regKey, EvtetoRegUtil.STR_INSTALL_PATH);         
            } else if( args[0].IndexOf(EvtetoRegUtil.STR_CMD_PRINT_SRM_INSTPATH) == 0) {
               RegistryKey regKey = Registry.LocalMachine.OpenSubKey(
                  EvtetoRegUtil.EVTETO_ROOTKEY_SRM_PATH);         
               EvtetoRegUtil.PrintKeyValue(regKey, EvtetoRegUtil.STR_INSTALL_PATH);         
            } else if( args[0].IndexOf(EvtetoRegUtil.STR_CMD_PRINT_SRM_LOGSPATH) == 0) {
               Console.Write(GetSRMLogPath());
            } else if( args[0].IndexOf(EvtetoRegUtil.STR_CMD_PRINT_HOST_NET_DETAILS) == 0) {
               string hostName = Dns.GetHostName();
               IPHostEntry ipEntry = Dns.GetHostEntry(hostName);
               IPAddress[] addresses = ipEntry.AddressList;
               if( addresses != null && addresses.Length > 0) {
                  // Prints only the first DNS address as host:address with no newline; nothing is
                  // printed when the list is empty.
                  Console.Write(hostName+":"+addresses[0].ToString());
               }
            } else if( args[0].IndexOf(EvtetoRegUtil.STR_CMD_WATCH_DIR) == 0) {
               // args[1] is the directory and args[2] the comma-separated exit strings.
               if( args.Length < 3) {
                  PrintHelp();
                  return 1;
               }
               EvtetoWatchUtil.monitorDir(args[1], args[2]);
            } else if( args[0].IndexOf(EvtetoRegUtil.STR_CMD_DECOMPRESS_FILE) == 0) {
               if( args.Length < 3) {
                  PrintHelp();
                  return 1;
               }
               EvtetoDecompressUtil.Decompress(args[1], args[2]);
            } else { 
               PrintHelp();
               return 1;
            }
         } catch( Exception e) {
            Console.WriteLine(e.ToString());
            return 1;
         }
   
         return 0;
      }
   }
}
