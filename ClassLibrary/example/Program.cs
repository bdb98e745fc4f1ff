// Stores competitions and one alert in a local SQLite file through ItemManager, then reads them back.
// Usage: dotnet run --project ClassLibrary/example -- DB_PATH COMPETITIONS_JSON [DATE [YEAR|MONTH|DAY]]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using ClassLibrary.DataAccessLayer;
using ClassLibrary.DataLayer;
using ClassLibrary.Models;

// Both DB_PATH and COMPETITIONS_JSON are needed; otherwise the usage goes to standard error with
// exit code 1.
if (args.Length < 2)
{
    Console.Error.WriteLine("usage: Example DB_PATH COMPETITIONS_JSON [DATE [YEAR|MONTH|DAY]]");
    return 1;
}
string db = args[0];
// DATE defaults to 2024-05-10 and the sort name to MONTH when they are left out.
string date = args.Length > 2 ? args[2] : "2024-05-10";
string sort = args.Length > 3 ? args[3] : "MONTH";

var manager = new ItemManager(null, db);

// Competition (as the server sends it) -> CompetitionItem (as the store keeps it).
var competitions = JsonSerializer.Deserialize<Competition[]>(File.ReadAllText(args[1]));
foreach (var c in competitions)
{
    // Each Competition is copied into a CompetitionItem field by field: red_id becomes the string
    // ref_id, and org_id is parsed with int.Parse, which throws on text that is not a whole
    // number.
    manager.SafeInsert(new CompetitionItem
    {
        ref_id = c.red_id.ToString(), org_id = int.Parse(c.org_id), name = c.name, jury = c.jury,
        startDate = c.startDate, endDate = c.endDate, organizer = c.organizer, internetID = c.internetId,
        place = c.place, countryID = c.countryID, country = c.country
    }, db);
}
// The file must hold a non-empty array, since the alert below is tied to its first competition.
var first = competitions[0];
manager.SaveAlertItem(new AlertItem { ref_id = first.red_id.ToString(), org_id = int.Parse(first.org_id), fightNumber = "12", estimateTime = "10:30", area = 1 });

Settings.Initialize();
// The sort name is mapped by Settings.GetSortOpt and cast to SORTOPT before any lookup below, and
// each result line names the option in use.
Settings.sortopt = (SORTOPT)Settings.GetSortOpt(sort);

var countries = manager.GetCountries();
Console.WriteLine("countries: " + string.Join(", ", countries));
foreach (var country in countries)
{
    var cities = manager.GetCities(country);
    Console.WriteLine($"cities of {country}: " + string.Join(", ", cities));
    foreach (var city in cities)
    {
        // A null result becomes an empty list, so that city's line lists nothing.
        var found = manager.GetCompetitions(country, city, date) ?? new List<CompetitionMenuItem>();
        Console.WriteLine($"  {city} on {date} by {Settings.sortopt}: " + string.Join(", ", found.Select(m => m.name + " (" + m.ref_id + ")")));
    }
}

var counts = manager.GetCounts(db);
Console.WriteLine($"counts: {counts.countries} countries, {counts.cities} cities, {counts.competitions} competitions");

Console.WriteLine($"alert {first.red_id}/{first.org_id} toasted before: " + manager.GetToastedFlag(1, int.Parse(first.org_id), first.red_id.ToString()));
// GetToastedFlag takes area 1 and the first competition's org_id and ref_id, as saved above, so
// the two prints show the flag before and after UpdateToastedFlag.
manager.UpdateToastedFlag(new Alert(1, "12", "10:30", "10:20", int.Parse(first.org_id), first.red_id, true, false));
Console.WriteLine($"alert {first.red_id}/{first.org_id} toasted after: " + manager.GetToastedFlag(1, int.Parse(first.org_id), first.red_id.ToString()));
return 0;
