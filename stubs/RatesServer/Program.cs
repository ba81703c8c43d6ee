// Stand-in for the cryptocompare price service (min-api.cryptocompare.com): answers /data/pricemulti,
// /data/histominute and /data/histohour from a CSV of symbol,unix_time,price rows.
// Usage: dotnet run --project stubs/RatesServer -- <csv-file> <port>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

if (args.Length != 2 || !int.TryParse(args[1], out var port))
{
    Console.Error.WriteLine("usage: RatesServer <csv-file> <port>");
    return 2;
}
var csvPath = Path.GetFullPath(args[0]);
if (!File.Exists(csvPath))
{
    Console.Error.WriteLine("RatesServer: no such file " + csvPath);
    return 2;
}
var url = "http://127.0.0.1:" + port;
var json = new JsonSerializerOptions();

var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
app.Urls.Clear();
app.Urls.Add(url);

app.MapGet("/data/pricemulti", (HttpRequest request) =>
{
    var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    var rows = ReadRows(csvPath);
    var prices = new Dictionary<string, Dictionary<string, double>>();
    foreach (var symbol in ((string) request.Query["fsyms"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
    {
        var latest = rows.Where(r => r.Symbol == symbol && r.Time <= now).OrderBy(r => r.Time).LastOrDefault();
        if (latest != null)
        {
            // Each symbol gets only a USD price, whatever tsyms asks for, whereas the public
            // pricemulti answers in each requested currency.
            prices[symbol] = new Dictionary<string, double> { ["USD"] = latest.Price };
        }
    }
    return Results.Json(prices, json);
});
app.MapGet("/data/histominute", Candle);
app.MapGet("/data/histohour", Candle);

await app.StartAsync();
Console.WriteLine("RatesServer listening on " + url);
await app.WaitForShutdownAsync();
return 0;

IResult Candle(HttpRequest request)
{
    var symbol = (string) request.Query["fsym"] ?? "";
    var toTs = long.TryParse((string) request.Query["toTs"], NumberStyles.Integer, CultureInfo.InvariantCulture, out var t)
        ? t
        : DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    // Nearest row to toTs; on a tie the earlier row.
    var nearest = ReadRows(csvPath).Where(r => r.Symbol == symbol)
        .OrderBy(r => Math.Abs(r.Time - toTs)).ThenBy(r => r.Time).FirstOrDefault();
    if (nearest == null)
    {
        return Results.Json(new { Response = "Error", Message = "no data for " + symbol, Data = new object[0] }, json);
    }
    // This sends one candle with only time and open, whatever limit asks for; the public
    // histominute and histohour send a series of candles that also carry high, low, close and
    // volumes.
    return Results.Json(new { Response = "Success", Data = new[] { new { time = nearest.Time, open = nearest.Price } } }, json);
}

// Read on every request, so rows appended while it runs count at once. Lines that do not parse
// (the header, a half-written last line) are skipped.
static List<Row> ReadRows(string path)
{
    using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
    using var reader = new StreamReader(stream);
    var rows = new List<Row>();
    string line;
    while ((line = reader.ReadLine()) != null)
    {
        var parts = line.Split(',');
        if (parts.Length == 3
            && long.TryParse(parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var time)
            && double.TryParse(parts[2].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var price))
        {
            rows.Add(new Row(parts[0].Trim(), time, price));
        }
    }
    return rows;
}

record Row(string Symbol, long Time, double Price);
