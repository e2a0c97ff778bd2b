/*
 * Contract for a wizard step: title, validity, a skippable flag, and handlers for required input
 * becoming complete or incomplete.
 */
using System;

namespace BeldeVik.Wizzard.Products
{
    interface IWizzard
    {
        EventHandler<EventArgs> RequiredComplete { get; set; }
        EventHandler<EventArgs> RequiredIncomplete { get; set; }
        String Title { get; set; }
        Boolean Valid { get; set; }
        Boolean Skippable { get; set; }
    }
}
