// The jobs of ../shared/jobs.md, each played through the host program as a player plays it, against the game server
// stand-in; then the rules, branches and error paths that the jobs rest on.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobsTests {
	static readonly WebProxy server = Serve(), newer = Serve("--newest", "1.0.7");

	/// <summary>
	/// xUnit makes a new instance for each test, so every test starts on the default server, on
	/// Wi-Fi and with no serial, which makes the serial read throw.
	/// </summary>
	public JobsTests() {
		HttpClient.DefaultProxy = server;
		Environment.SetEnvironmentVariable("DEVICE_WIFI", null);
		Environment.SetEnvironmentVariable("DEVICE_SERIAL", null);
	}

	/// <summary>
	/// Binding port 0 lets the system choose an unused port; stopping the listener frees the number
	/// for a server or for a proxy with nothing behind it.
	/// </summary>
	static int FreePort() {
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	// a server stand-in in this process, on a free loopback port, once it listens
	static WebProxy Serve(params string[] settings) {
		int port = FreePort();
		string url = "http://127.0.0.1:" + port;
		Task.Run(() => Assembly.Load("LeagueServer").EntryPoint.Invoke(null, new object[] { settings.Concat(new[] { "--urls", url }).ToArray() }));
		// Connects every 50 ms; the filter catches failures while tries is below 200, so after
		// about 10 seconds the SocketException escapes and the static setup fails.
		for (int tries = 0; ; tries++) {
			try {
				new TcpClient("127.0.0.1", port).Dispose();
				return new WebProxy(url);
			} catch (SocketException) when (tries < 200) {
				Thread.Sleep(50);
			}
		}
	}

	// the commands as the host takes them from standard input; what the host, the scripts and the server printed
	static string Play(params string[] commands) {
		// The host, the scripts' print and Debug.Log, and the in-process server's request lines
		// all write to Console, so they land in one string; Host.Run is called directly, so a
		// failing command throws into the test.
		var printed = new StringWriter();
		Console.SetOut(printed);
		foreach (string command in commands) Host.Run(command);
		return printed.ToString();
	}

	/// <summary>
	/// Text fields are counted in draw order from 1, so 1 is the name and 2 the e-mail; each type
	/// command runs a frame in which the field takes the text.
	/// </summary>
	static string Register(string name, string email) => Play("level submit", "type 1 " + name, "type 2 " + email, "tap reg");

	/// <summary>
	/// The score is stored before the level loads, so the sendScore level's scripts already find
	/// it.
	/// </summary>
	static string Submit(int score) => Play("score " + score, "level sendScore", "tap send");

	// a message is shown in the middle of the screen
	static bool Shown(string name) => GameObject.Find(name).transform.position.x == 0;

	static Color Bar(string name) => GameObject.Find(name).renderer.material.color;

	[Fact]
	public void RegisteringKeepsTheNameAndGoesOnToTheScoreScreen() {
		Assert.Contains("registerUser=Reza*reza@mail.com", Register("Reza", "reza@mail.com"));
		Assert.True(Shown("reg_succs"));
		Assert.Equal(Color.green, Bar("top"));
		Assert.Equal("Reza", PlayerPrefs.GetString("namePlayer"));
		// 3 seconds run 3 * 60 = 180 frames; a level change is loaded only at the end of a frame.
		Play("wait 3");
		Assert.Equal("sendScore", Application.loadedLevelName);
	}

	[Fact]
	public void SubmittingTheScoreShowsTheAnswerAndLetsThePlayerBack() {
		Register("Sara", "sara@mail.com");
		string printed = Submit(150);
		Assert.Contains("Record : 150", printed);
		// The server's players are keyed without regard to case, so the name sent in lower case
		// still matches the one registered.
		Assert.Contains("submitScore=sara*150", printed);
		Assert.True(Shown("ReSc"));
		Play("tap back");
		Assert.Equal("start", Application.loadedLevelName);
	}

	[Fact]
	public void ButtonsMoveBetweenScreensAndATappedMessageCloses() {
		// A tap prints what changed after the touch began, so the pressed button's 0.22 scale
		// shows before the touch ends.
		Assert.Contains("scale 0.22", Play("level submit", "tap reg"));
		Assert.True(Shown("name"));
		Play("tap name");
		Assert.False(Shown("name"));
		Play("tap signin");
		Assert.Equal("sendScore", Application.loadedLevelName);
		Play("tap signout");
		Assert.Equal("submit", Application.loadedLevelName);
		Play("escape");
		Assert.Equal("finish", Application.loadedLevelName);
	}

	[Fact]
	public void TheCubeOpensTheSponsorPage() {
		Assert.Contains("OpenURL http://numbers-league.example/members/Game/ads/numberGameADS.html", Play("level sendScore", "tap Cube"));
	}

	[Fact]
	public void TheDeviceSerialIsReportedOnce() {
		Environment.SetEnvironmentVariable("DEVICE_SERIAL", "R58M1234");
		PlayerPrefs.SetString("serialNumber", "");
		Assert.Single(Play("level start", "level start").Split('\n'), line => line.EndsWith("serialDevice=R58M1234"));
		Assert.Equal("true", PlayerPrefs.GetString("serialNumber"));
	}

	[Fact]
	public void ANewerVersionBringsTheUpdateNoticeForward() {
		HttpClient.DefaultProxy = newer;
		Assert.Contains("version=com.Telranix.NumbersGame", Play("level start"));
		Assert.Equal(-9.325442f, GameObject.Find("1").transform.position.z);
	}

	[Fact]
	public void TheNameLosesPersianLettersAndSymbolsAndIsCutAndBothFieldsAreChecked() {
		Register("ab", "ab@mail.com");
		Assert.True(Shown("name"));
		// Dropping the Persian letters, spaces, '*', '@' and '-' leaves "Aliabcdefghijklmnop", cut
		// to its first 13 characters.
		string printed = Register("Ali علی *@ -abcdefghijklmnop", "x@y");
		Assert.Contains("[Aliabcdefghij]", printed);
		Assert.True(Shown("email"));
		Assert.DoesNotContain("registerUser", printed);
	}

	[Fact]
	public void EachAnswerOnTheScoreScreenShowsItsMessage() {
		PlayerPrefs.SetString("namePlayer", "nobody");
		// The server answers RegisterFirst for a name it never registered.
		Submit(150);
		Assert.True(Shown("senfe"));
		Register("Mina", "mina@mail.com");
		Submit(50);
		Assert.True(Shown("RenotSc"));
		Submit(20);
		Assert.True(Shown("notReSc"));
		Assert.Equal(Color.red, Bar("down"));
		// Scores 50, 20 and 150 give best 150 and total 150; 120 is then no record but counts, so
		// the total is 270.
		Submit(150);
		// ScorePlayer keeps the league total after the third '*', not the best score before it
		Assert.Contains("270", Submit(120).Split('\n'));
		Assert.True(Shown("ScnortRe"));
		Play("escape");
		Assert.Equal("start", Application.loadedLevelName);
	}

	[Fact]
	public void ANameTakenInOtherCaseFailsToRegister() {
		Register("Omid", "omid@mail.com");
		Register("OMID", "other@mail.com");
		// The server matches OMID to Omid regardless of case and answers Reg.Failed.
		Assert.True(Shown("email_name"));
		Assert.Equal(Color.red, Bar("down"));
	}

	[Fact]
	public void NoServerShowsTheWarningAndATapOnceItIsBackPostsAgain() {
		// Nothing listens on this free port, so every post through it fails with an error.
		var none = new WebProxy("http://127.0.0.1:" + FreePort());
		HttpClient.DefaultProxy = none;
		Register("Nima", "nima@mail.com");
		Assert.True(Shown("warning"));
		HttpClient.DefaultProxy = server;
		Assert.Contains("registerUser=Nima*nima@mail.com", Play("tap reg"));
		HttpClient.DefaultProxy = none;
		Submit(150);
		Assert.True(Shown("warning"));
		HttpClient.DefaultProxy = server;
		Assert.Contains("submitScore=nima*150", Play("tap send"));
	}

	[Fact]
	public void OffWiFiTheSubmitScreenWarnsAndTheStartScreenPostsNothing() {
		Environment.SetEnvironmentVariable("DEVICE_WIFI", "no");
		Environment.SetEnvironmentVariable("DEVICE_SERIAL", "R58M1234");
		PlayerPrefs.SetString("serialNumber", "");
		Assert.DoesNotContain(".php", Play("level start"));
		Register("Taha", "taha@mail.com");
		Assert.True(Shown("inter"));
	}

	[Fact]
	public void OffAndroidTheStartScreenPrintsErrorAndTheSameVersionBringsNoNotice() {
		PlayerPrefs.SetString("serialNumber", "");
		Assert.Contains("error", Play("level start").Split('\n'));
		Assert.Equal(-5, GameObject.Find("1").transform.position.z);
	}
}
