// The host's part of SmallBusinessFYI's start: makes the MainViewModel as App.ViewModel does, runs
// one of the app's searches from the arguments, waits for the answers and prints the lists.
// Usage: federal KEYWORDS | state STATE | web KEYWORDS | offices TYPE [KEYWORD] [ZIP]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GalleTo.Code;
using SmallBusinessFYI;
using SmallBusinessFYI.Code;

if (args.Length < 2)
{
    Console.WriteLine("usage: federal KEYWORDS | state STATE | web KEYWORDS | offices TYPE [KEYWORD] [ZIP]");
    return 2;
}

MainViewModel viewModel = new MainViewModel();
// Every answer raises PropertyChanged once, a list's name or ErrorMessage; an empty item list
// raises nothing, so the wait also ends after a few quiet seconds.
int expected = args[0] == "offices" ? 1 : args[0] == "federal" ? 2 : 4;
var answers = new SemaphoreSlim(0);
viewModel.PropertyChanged += (sender, e) =>
{
    if (e.PropertyName != "Keywords")
    {
        answers.Release();
    }
};

switch (args[0])
{
    case "federal":
        viewModel.LoadFederalData(args[1]);
        break;
    case "state":
        viewModel.LoadStateData(args[1]);
        break;
    case "web":
        viewModel.SearchWebResources(args[1]);
        break;
    case "offices":
        viewModel.LoadOffices(Enum.Parse<OFFICE_TYPE>(args[1]), args.ElementAtOrDefault(2), args.ElementAtOrDefault(3));
        break;
    default:
        Console.WriteLine("unknown search: " + args[0]);
        return 2;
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

Print("GrantLoans", viewModel.GrantLoans);
Print("Awards", viewModel.Awards);
Print("LicenseSites", viewModel.LicenseSites);
Print("GovernmentSites", viewModel.GovernmentSites);
Print("Programs", viewModel.Programs);
Print("RecommendedSites", viewModel.RecommendedSites);
Print("Greens", viewModel.Greens);
Print("Opportunities", viewModel.Opportunities);
Print("Solicitations", viewModel.Solicitations);
if (args[0] == "offices")
{
    Console.WriteLine("Offices: " + viewModel.Offices.Count);
    foreach (DistrictOffice office in viewModel.Offices)
    {
        Console.WriteLine("  " + office.title + " (" + office.Address + ")");
    }
}
if (!string.IsNullOrEmpty(viewModel.ErrorMessage))
{
    Console.WriteLine("ErrorMessage: " + viewModel.ErrorMessage);
}
return 0;
