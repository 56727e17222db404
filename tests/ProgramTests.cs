/*
 * Tests drive Program.Main end to end by feeding a JSON answer on standard input and checking its
 * exit code and printed message, and they check that Program.T picks its text by UI culture. Each
 * validation case edits one substring of a single valid baseline, so only one rule is in play at a
 * time.
 */
using System; using System.Globalization; using System.IO; using System.Threading; using BriteRio; using Xunit;

public class ProgramTests {
 const string Json = "{'address':'10.77.48.2','idServer':'10.77.48.1:21116','relayServer':'10.77.48.1:21117','key':'AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA='," +
  "'importCode':'abcdefghijklmnopqrstuvwx','wg':{'publicKey':'sF+s4ZMW+43Hd6aY1nUHrzg46+P8feFGlVTXQSufMmE=','allowed':'10.77.48.1/32','endpoint':'203.0.113.5:51820'}}";

 /// <summary>
 /// Returns Main's exit code and hands back everything it printed, trimmed, as a single string.
 /// </summary>
 static int Run(string json, out string output) {
  // Standard output and standard error share one writer, so output holds whichever stream Main
  // wrote its message to.
  var written = new StringWriter(); Console.SetIn(new StringReader(json)); Console.SetOut(written); Console.SetError(written);
  var code = Program.Main(); output = written.ToString().Trim(); return code;
 }

 [Fact]
 public void MainConfirmsValidAnswerAndRefusesReservedAddress() {
  // Fixing the UI culture to en-US makes Main print the English messages asserted below.
  string output; Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
  Assert.Equal(0, Run(Json, out output)); Assert.Equal("The connection configuration is valid.", output);
  Assert.Equal(1, Run(Json.Replace("48.2'", "48.1'"), out output)); Assert.Equal("The portal returned an invalid connection configuration.", output);
 }

 [Theory]
 // address range
 [InlineData("10.77.48.2", "10.77.63.255", 0)] [InlineData("10.77.48.2", "10.77.47.2", 1)] [InlineData("10.77.48.2", "10.77.64.2", 1)]
 [InlineData("10.77.48.2", "11.77.48.2", 1)] [InlineData("10.77.48.2", "10.78.48.2", 1)] [InlineData("10.77.48.2", "10.77.048.2", 1)]
 // the two server endpoints
 [InlineData("48.1:21116", "48.2:21116", 1)] [InlineData("48.1:21117", "48.1", 1)]
 // key and import code
 [InlineData("A='", "AA'", 1)] [InlineData("wx'", "w'", 1)] [InlineData("wx'", "w.'", 1)]
 // the wg block
 [InlineData("'wg':", "'wg0':", 1)] [InlineData("mE=", "mF=", 1)] [InlineData("1/32", "1/24", 1)]
 // endpoint and port bounds
 [InlineData(":51820", ":65535", 0)] [InlineData(":51820", ":0", 1)] [InlineData(":51820", ":65536", 1)] [InlineData(":51820", ":+1", 1)]
 // p2p needs a stun:host:port, and only p2p does
 [InlineData("'wg'", "'p2p':true,'stun':'stun:198.51.100.7:3478','wg'", 0)] [InlineData("'wg'", "'p2p':true,'wg'", 1)]
 [InlineData("'wg'", "'p2p':true,'stun':'198.51.100.7:3478','wg'", 1)] [InlineData("'wg'", "'stun':'none','wg'", 0)]
 public void ValidateKeepsItsRules(string from, string to, int code) {
  string output; Assert.Equal(code, Run(Json.Replace(from, to), out output));
 }

 [Fact]
 public void TChoosesByCulture() {
  // For zh-CN the first argument comes back, and for de-DE the second.
  Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN"); Assert.Equal("zh", Program.T("zh", "en"));
  Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE"); Assert.Equal("en", Program.T("zh", "en"));
 }
}
