/*
 * Holds a NavigationManager that only code within this assembly can read or set.
 */
using Microsoft.AspNetCore.Components;
using System.Web;
using static Serilog.Log;

namespace SelfService.Services;



public class NavigatorService
{
    internal NavigationManager NavigationManager { get; set; }




}
