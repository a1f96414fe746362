// The host's part of GalleTo's start: makes GalleTo's MainViewModel as App.ViewModel does, runs a
// search or an office lookup from the arguments, waits for the answers and prints the lists; or
// loads OpenMapper's favourites and server list.
// Usage: search KEYWORDS | offices TYPE [ZIP] | servers [KEYWORDS]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GalleTo;
using GalleTo.Code;
using OpenMapper;

if (args.Length < 1)
{
    Console.WriteLine("usage: search KEYWORDS | offices TYPE [ZIP] | servers [KEYWORDS]");
    return 2;
}

var answers = new SemaphoreSlim(0);
if (args[0] == "servers")
{
    ServerListViewModel servers = new ServerListViewModel();
    servers.LoadFavorites();
    Console.WriteLine("Favorites:");
    foreach (ServerViewModel server in servers.Favorites)
    {
        Console.WriteLine("  " + server.Name);
    }
    servers.PropertyChanged += (sender, e) => answers.Release();
    servers.GetOtherServers(false, args.ElementAtOrDefault(1));
    answers.Wait(TimeSpan.FromSeconds(30));
    Console.WriteLine("Items:");
    foreach (ServerViewModel server in servers.Items)
    {
        Console.WriteLine("  " + server.Name + " (" + string.Join(", ", server.Views.Select(v => v.Name)) + ")");
    }
    Console.WriteLine("KeywordCounts: " + string.Join(", ", servers.KeywordCounts.Select(k => k.Word + " " + k.Count)));
    return 0;
}

bool search = args[0] == "search";
if (args.Length < 2 || !search && args[0] != "offices")
{
    Console.WriteLine("usage: search KEYWORDS | offices TYPE [ZIP] | servers [KEYWORDS]");
    return 2;
}

MainViewModel viewModel = new MainViewModel();
if (search)
{
    viewModel.Keywords = args[1];
}
string keywords = viewModel.Keywords;
// Every answer raises PropertyChanged once: a list's name, or Keywords for an error. An empty
// item list raises nothing, so the wait also ends after a few quiet seconds.
viewModel.PropertyChanged += (sender, e) => answers.Release();
int expected = search ? 5 : 1;
if (search)
{
    viewModel.LoadData();
}
else
{
    viewModel.LoadOffices(Enum.Parse<OFFICE_TYPE>(args[1]), args.ElementAtOrDefault(2));
}

for (int i = 0; i < expected && answers.Wait(TimeSpan.FromSeconds(10)); i++)
{
}

void Print(string name, IEnumerable<ISBAItem> items)
{
    if (items.Any())
    {
        Console.WriteLine(name + ":");
        foreach (ISBAItem item in items)
        {
            Console.WriteLine("  " + item.Title);
        }
    }
}

Print("Programs", viewModel.Programs);
Print("Greens", viewModel.Greens);
Print("Opportunities", viewModel.Opportunities);
Print("Solicitations", viewModel.Solicitations);
Print("Awards", viewModel.Awards);
if (args[0] == "offices")
{
    Console.WriteLine("Offices: " + viewModel.Offices.Count);
    foreach (DistrictOffice office in viewModel.Offices)
    {
        Console.WriteLine("  " + office.title + " (" + office.Address + ")");
    }
}
if (viewModel.Keywords != keywords)
{
    Console.WriteLine("Keywords: " + viewModel.Keywords);
}
return 0;
