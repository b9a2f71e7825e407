// Stand-in for the game's server, league.php and version.php: not the real one. It keeps the players, their scores
// and the devices' serials in memory for as long as it runs, and writes each request it takes to standard output.
// Bind it with --urls http://127.0.0.1:PORT; --newest VERSION is the game's newest version, 1.0.6 when not given.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
WebApplication app = builder.Build();
string newest = app.Configuration["newest"] ?? "1.0.6";
var players = new Dictionary<string, Player>(StringComparer.OrdinalIgnoreCase);
var emails = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
var serials = new List<string>();

app.MapPost("/games/numbersgame/league.php", async (HttpRequest request) => {
	(string field, string value) = await Read(request);
	lock (players) {
		switch (field) {
			case "registerUser":
				// a name cannot hold '*', an e-mail can
				int at = value.IndexOf('*');
				string name = value[..at], email = value[(at + 1)..];
				if (players.ContainsKey(name) || !emails.Add(email)) return Results.Text("Reg.Failed");
				players[name] = new Player();
				return Results.Text("Reg.Sucs");
			case "submitScore":
				int star = value.LastIndexOf('*');
				string player = value[..star];
				int score = int.Parse(value[(star + 1)..]);
				if (!players.TryGetValue(player, out Player p)) return Results.Text("RegisterFirst");
				// a score above the best is a record; one of at least 100 counts for the league
				bool record = score > p.best, counts = score >= 100;
				if (record) p.best = score;
				if (counts) p.total += score;
				string answer = record ? (counts ? "NewRecordAndScore" : "RecordButNotScore") : (counts ? "ScoreButNotRecord" : "NotRecordNotScore");
				return Results.Text($"{answer}*{player}*{p.best}*{p.total}");
			case "serialDevice":
				serials.Add(value);
				return Results.Text("ok");
		}
	}
	return Results.BadRequest();
});

app.MapPost("/members/Game/version.php", async (HttpRequest request) =>
	(await Read(request)).field == "version" ? Results.Text(newest) : Results.BadRequest());

app.Run();

// the form's one field, written out as the request it came in
static async Task<(string field, string value)> Read(HttpRequest request) {
	IFormCollection form = await request.ReadFormAsync();
	string field = form.Keys.FirstOrDefault() ?? "";
	Console.WriteLine($"{request.Path} {field}={form[field]}");
	return (field, form[field]);
}

class Player { public int best, total; }
