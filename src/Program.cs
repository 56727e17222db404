/*
 * Reads a JSON connection configuration from standard input, deserializes it into AccessConfig and
 * checks it with Validate. Every format problem inside Validate becomes a SetupFailure with a
 * localized message, which Main prints to standard error before exiting with 1; a configuration
 * that passes prints a confirmation and exits with 0.
 */
using System;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Microsoft.Win32;
using ThreadingTimer = System.Threading.Timer;

namespace BriteRio {
 internal sealed class AccessConfig {
  /// <summary>
  /// Matches 43 base64 characters plus one '=' pad, the length that 32 encoded bytes produce.
  /// </summary>
  internal static readonly Regex Key = new Regex(@"\A[A-Za-z0-9+/]{43}=\z");
  public bool pending { get; set; } public string address { get; set; } public string idServer { get; set; }
  public string relayServer { get; set; } public string key { get; set; } public string stun { get; set; }
  public string importCode { get; set; } public bool p2p { get; set; } public WireGuardConfig wg { get; set; }
  public sealed class WireGuardConfig { public string publicKey { get; set; } public string allowed { get; set; } public string endpoint { get; set; } }
  internal void Validate() {
   try {
    var remote = ParseIpv4(address).GetAddressBytes();
    if (remote[0] != 10 || remote[1] != 77 || remote[2] < 48 || remote[2] > 63 || address == "10.77.48.1" ||
        ParseEndpoint(idServer).Address.ToString() != "10.77.48.1" ||
        ParseEndpoint(relayServer).Address.ToString() != "10.77.48.1" || !Key.IsMatch(key ?? "") ||
        !Regex.IsMatch(importCode ?? "", @"\A[A-Za-z0-9_-]{24,1024}\z") || wg == null ||
        wg.publicKey != "sF+s4ZMW+43Hd6aY1nUHrzg46+P8feFGlVTXQSufMmE=" || wg.allowed != "10.77.48.1/32") throw new FormatException();
    // The WireGuard endpoint only needs a valid IPv4:port form; any address passes.
    ParseEndpoint(wg.endpoint);
    if (p2p) {
     if (stun == null || !stun.StartsWith("stun:", StringComparison.Ordinal)) throw new FormatException();
     ParseEndpoint(stun.Substring(5));
    }
   } catch (FormatException) { throw new SetupFailure(Program.T("网站返回了无效的接入配置。", "The portal returned an invalid connection configuration.")); }
  }
  private static IPAddress ParseIpv4(string input) {
   IPAddress address;
   if (!Regex.IsMatch(input ?? "", @"\A(?:[0-9]{1,3}\.){3}[0-9]{1,3}\z") ||
       !IPAddress.TryParse(input, out address) || address.ToString() != input) throw new FormatException();
   return address;
  }
  internal static IPEndPoint ParseEndpoint(string input) {
   var parts = (input ?? "").Split(':'); int port;
   // Exactly one colon rules out IPv6 text, and the digit pattern rejects the signs and spaces
   // int.TryParse would accept.
   if (parts.Length != 2 || !Regex.IsMatch(parts[1], @"\A[0-9]{1,5}\z") || !int.TryParse(parts[1], out port) || port < 1 || port > 65535) throw new FormatException();
   return new IPEndPoint(ParseIpv4(parts[0]), port);
  }
 }
 internal sealed class SetupFailure : Exception { internal SetupFailure(string message) : base(message) { } }
 internal static class Program {
  /// <summary>
  /// Returns the Chinese text when the UI language is Chinese, otherwise the English text.
  /// </summary>
  internal static string T(string zh, string en) { return Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? zh : en; }
  internal static int Main() {
   try {
    new JavaScriptSerializer().Deserialize<AccessConfig>(Console.In.ReadToEnd()).Validate();
    Console.WriteLine(T("接入配置有效。", "The connection configuration is valid."));
    return 0;
   } catch (SetupFailure e) { Console.Error.WriteLine(e.Message); return 1; }
  }
 }
}
