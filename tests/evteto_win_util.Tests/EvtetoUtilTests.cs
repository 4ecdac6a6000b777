/*
 * Tests the evteto-winutil command-line entry point by calling Main in-process and checking its
 * exit code and captured standard output. Run swaps the console's streams for string buffers and
 * restores them afterwards, and the static output field lets the watcher's input reader see what
 * has been printed so far. Registry and file fixtures live under one temporary root per test run,
 * with Mono's registry redirected there too.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;
using Microsoft.Win32;
using Xunit;

// The tests redirect the process's console, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dalralin
{
   public class EvtetoUtilTests
   {
      /// <summary>
      /// A fresh GUID per run keeps one run's registry and files apart from another's.
      /// </summary>
      static readonly string Root = Path.Combine(Path.GetTempPath(), "evteto-winutil-tests-" + Guid.NewGuid().ToString("N"));
      /// <summary>
      /// Static so that WatchInput can poll the buffer the running watcher writes to.
      /// </summary>
      static StringWriter output;

      static EvtetoUtilTests()
      {
         // Under Mono HKEY_LOCAL_MACHINE is a folder tree; keep it away from /etc/mono/registry.
         Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
      }

      static string NewDir()
      {
         // Each call makes a new, empty directory under Root, so tests never share files.
         return Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString("N"))).FullName;
      }

      // Runs the program's entry point; returns its exit code and standard output.
      static (int, string) Run(TextReader stdin, params string[] args)
      {
         TextWriter oldOut = Console.Out, oldErr = Console.Error;
         TextReader oldIn = Console.In;
         Console.SetOut(output = new StringWriter());
         Console.SetError(new StringWriter());
         // With no reader given, stdin is empty, so the first ReadLine returns null at once.
         Console.SetIn(stdin ?? new StringReader(""));
         try {
            // The output text is read after Main returns but before the finally block restores the
            // console.
            return (EvtetoUtil.Main(args), output.ToString());
         } finally {
            Console.SetOut(oldOut);
            Console.SetError(oldErr);
            Console.SetIn(oldIn);
         }
      }

      [Theory]
      [InlineData()]
      [InlineData("print-everything")]
      [InlineData("watch-dir", "/tmp")]
      [InlineData("decompress", "a.gz")]
      public void UsageIsPrintedAndFailsForMissingOrUnknownCommands(params string[] args)
      {
         // Covers no arguments, an unknown command and commands missing an argument; each must
         // fail with 1.
         var (rc, stdout) = Run(null, args);
         Assert.Equal(1, rc);
         Assert.StartsWith("Usage: evteto-winutil.exe <print-registry | ", stdout);
      }

      [Fact]
      public void PrintRegistryPrintsEveryKeyAndValue()
      {
         Registry.LocalMachine.CreateSubKey(EvtetoRegUtil.EVTETO_ROOTKEY_PATH).SetValue("Version", "6.1");
         RegistryKey vc = Registry.LocalMachine.CreateSubKey(EvtetoRegUtil.EVTETO_ROOTKEY_VC_PATH);
         vc.SetValue("InstallPath", @"C:\VC");
         vc.SetValue("Port", 443, RegistryValueKind.DWord);

         var (rc, stdout) = Run(null, "print-registry");
         Assert.Equal(0, rc);
         // Each nesting level indents keys by one more space, and values sit two spaces deeper
         // than their key. Key names are compared ignoring case.
         Assert.StartsWith("  |-Key:EvteTo, Inc.", stdout, StringComparison.OrdinalIgnoreCase);
         Assert.Contains("   |-Key:VMware VirtualCenter", stdout, StringComparison.OrdinalIgnoreCase);
         Assert.Contains(@"     * InstallPath(Type:String Value: C:\VC)", stdout);
         Assert.Contains("     * Port(Type:DWord Value: 443)", stdout);
         Assert.Contains("    * Version(Type:String Value: 6.1)", stdout);
         Assert.EndsWith("Done reading windows registry..." + Environment.NewLine, stdout);
      }

      [Theory]
      [InlineData("print-vc-installpath", @"Software\EvteTo, Inc.\VMware VirtualCenter")]
      [InlineData("print-srm-installpath", @"Software\EvteTo, Inc.\VMware Site Recovery Manager")]
      public void InstallPathCommandsPrintTheirKeysInstallPath(string command, string keyPath)
      {
         // Passing false means a missing key is not an error, so the first Run sees no key and
         // prints only a newline.
         Registry.LocalMachine.DeleteSubKeyTree(keyPath, false);
         Assert.Equal((0, Environment.NewLine), Run(null, command));
         Registry.LocalMachine.CreateSubKey(keyPath).SetValue("InstallPath", @"D:\" + command);
         Assert.Equal((0, @"D:\" + command + Environment.NewLine), Run(null, command));
      }

      [Fact]
      public void SrmLogsPathIsReadFromTheSrmConfigFileAndIsEmptyWithoutIt()
      {
         RegistryKey srm = Registry.LocalMachine.CreateSubKey(EvtetoRegUtil.EVTETO_ROOTKEY_SRM_PATH);
         string installPath = NewDir();
         Directory.CreateDirectory(Path.Combine(installPath, "config"));
         File.WriteAllText(Path.Combine(installPath, "config", "evteto-dr.xml"),
            "<Config><log><level>info</level><directory>/var/log/srm</directory></log></Config>");
         srm.SetValue("InstallPath", installPath);
         // The path comes from log/directory in config/evteto-dr.xml under InstallPath, printed
         // with no newline.
         Assert.Equal((0, "/var/log/srm"), Run(null, "print-srm-logspath"));

         // A new, empty directory has no config file, so the output is empty and the exit code is
         // still 0.
         srm.SetValue("InstallPath", NewDir());
         Assert.Equal((0, ""), Run(null, "print-srm-logspath"));
      }

      [Fact]
      public void HostNetDetailsPrintsHostNameAndItsFirstAddress()
      {
         string hostName = Dns.GetHostName();
         // The command prints host name, a colon, and the first resolved address.
         Assert.Equal((0, hostName + ":" + Dns.GetHostEntry(hostName).AddressList[0]), Run(null, "print-host-netdetails"));
      }

      // The watcher's standard input: makes the files once the watcher reads, then sends its lines.
      class WatchInput : StringReader
      {
         readonly string dir;
         bool filesMade;

         public WatchInput(string dir, string lines) : base(lines) { this.dir = dir; }

         public override string ReadLine()
         {
            // Only the first read creates the files. It then waits until the watcher has printed
            // agent.log before handing out any lines.
            if (!filesMade) {
               filesMade = true;
               File.WriteAllText(Path.Combine(dir, "notes.txt"), "");
               File.WriteAllText(Path.Combine(dir, "agent.log"), "");
               // Events come in order: once agent.log is printed, notes.txt would have been too.
               for (int waited = 0; waited < 10000 && !output.ToString().Contains("agent.log"); waited += 50) {
                  Thread.Sleep(50);
               }
            }
            return base.ReadLine();
         }
      }

      [Fact]
      public void WatchDirPrintsNewLogFilesUntilAnExitStringIsRead()
      {
         string dir = NewDir();
         var input = new WatchInput(dir, "continue\nquit\nnever read\n");
         // Exit strings are comma-separated. "continue" is not one of them, so the watcher keeps
         // reading, and "quit" stops it. Only agent.log may appear, so notes.txt must not be
         // printed.
         Assert.Equal((0, "agent.log" + Environment.NewLine), Run(input, "watch-dir", dir, "stop,quit"));
         // Proves the watcher stopped reading right after the exit string.
         Assert.Equal("never read", input.ReadLine());
      }

      [Fact]
      public void DecompressGunzipsTheSourceIntoTheDestination()
      {
         string src = Path.Combine(NewDir(), "data.gz"), dest = src + ".out";
         // A fixed seed makes the data repeatable. 600000 random bytes barely compress, so
         // decompression must handle many reads.
         byte[] data = new byte[600000];
         new Random(7).NextBytes(data);
         using (var gzip = new GZipStream(File.Create(src), CompressionMode.Compress)) {
            gzip.Write(data, 0, data.Length);
         }
         Assert.Equal((0, ""), Run(null, "decompress", src, dest));
         Assert.Equal(data, File.ReadAllBytes(dest));

         // Another reader still holds the source open.
         using (File.OpenRead(src)) {
            File.Delete(dest);
            // Succeeding here shows decompress opens the source in a way that allows other
            // readers.
            Assert.Equal((0, ""), Run(null, "decompress", src, dest));
         }
         Assert.Equal(data, File.ReadAllBytes(dest));

         File.Delete(src);
         // A missing source still exits with 0 and only prints a message.
         Assert.Equal((0, "Did not find file: " + src + Environment.NewLine), Run(null, "decompress", src, dest));
      }
   }
}
