/*
 * Represents one billing-history row: machine, staff, billing contact, amounts and the rental
 * period, plus text computed for display. Duration and DurationDescription format EndTime minus
 * StartTime in a short form and a long form. GetMachineId and GetMachineName fall back to the
 * first entry of the FixedRentalDetails JSON when the direct machine fields are unset.
 * FixedRentalDetailsEntityData is the element shape of that JSON array.
 */
namespace SollaTro.Core.Dto.Billing;

using System;
using SollaTro.Core.Enums.Rental;
using Newtonsoft.Json;

public class BillingHistoryDto
{
    public string Id { get; set; }

    public string Code { get; set; }

    public string MachineInfo { get; set; }

    public string CurrentStaff { get; set; }


    // FixedRental
    public bool FixedRental { get; set; } = false;

    public int FixedRentalId { get; set; } = 0;

    public string FixedRentalDetails { get; set; } = null;

    public string CampaignName { get; set; }

    public Period Period { get; set; }

    public string BillingName { get; set; }

    public string BillingAddress { get; set; }

    public string BillingPhone { get; set; }

    public string BillingTaxCode { get; set; }

    public decimal? Price { get; set; }

    public decimal? TalbemexPointCharged { get; set; }

    public decimal? BonusPointCharged { get; set; }

    public decimal? Balance { get; set; }

    public DateTime StartTime { get; set; }

    public DateTime EndTime { get; set; }

    public DateTime TransAt { get; set; }

    public string Duration
    {
        get
        {
            string returnValue = string.Empty;
            TimeSpan restTime = EndTime - StartTime;

            // This rounds to the nearest second: 1h 2m 3.6s becomes 1h 2m 4s, and 59.5s carries
            // over to 1m.
            if (restTime.Milliseconds >= 500)
            {
                restTime = restTime.Add(TimeSpan.FromSeconds(1));
            }

            // Zero parts are skipped and a space goes only between parts, so 1 day 0 hours 5
            // minutes gives "1d 5m". A zero or negative span gives an empty string, because every
            // component is then zero or below.
            if (restTime.Days > 0)
            {
                if (!string.IsNullOrEmpty(returnValue))
                {
                    returnValue += " ";
                }

                returnValue += string.Format("{0}{1}", restTime.Days, "d");
            }

            if (restTime.Hours > 0)
            {
                if (!string.IsNullOrEmpty(returnValue))
                {
                    returnValue += " ";
                }

                returnValue += string.Format("{0}{1}", restTime.Hours, "h");
            }

            if (restTime.Minutes > 0)
            {
                if (!string.IsNullOrEmpty(returnValue))
                {
                    returnValue += " ";
                }

                returnValue += string.Format("{0}{1}", restTime.Minutes, "m");
            }

            if (restTime.Seconds > 0)
            {
                if (!string.IsNullOrEmpty(returnValue))
                {
                    returnValue += " ";
                }

                returnValue += string.Format("{0}{1}", restTime.Seconds, "s");
            }

            return returnValue;
        }
    }

    public string DurationDescription
    {
        get
        {
            // This starts as null rather than empty, so a zero or negative span returns null here,
            // while Duration returns "". Appending to null works because string concatenation
            // treats null as empty.
            string returnValue = null;
            TimeSpan restTime = EndTime - StartTime;

            if (restTime.Milliseconds >= 500)
            {
                restTime = restTime.Add(TimeSpan.FromSeconds(1));
            }

            if (restTime.Days > 0)
            {
                if (!string.IsNullOrEmpty(returnValue))
                {
                    returnValue += " ";
                }

                // The plural form is used only above 1: 1 day 2 hours 1 second gives "1 day 2
                // hours 1 second".
                returnValue += string.Format("{0} {1}", restTime.Days, restTime.Days > 1 ? "days" : "day");
            }

            if (restTime.Hours > 0)
            {
                if (!string.IsNullOrEmpty(returnValue))
                {
                    returnValue += " ";
                }

                returnValue += string.Format("{0} {1}", restTime.Hours, restTime.Hours > 1 ? "hours" : "hour");
            }

            if (restTime.Minutes > 0)
            {
                if (!string.IsNullOrEmpty(returnValue))
                {
                    returnValue += " ";
                }

                returnValue += string.Format("{0} {1}", restTime.Minutes, restTime.Minutes > 1 ? "minutes" : "minute");
            }

            if (restTime.Seconds > 0)
            {
                if (!string.IsNullOrEmpty(returnValue))
                {
                    returnValue += " ";
                }

                returnValue += string.Format("{0} {1}", restTime.Seconds, restTime.Seconds > 1 ? "seconds" : "second");
            }

            return returnValue;
        }
    }

    /// <summary>
    /// The unit is always "hour" and does not depend on the computed duration.
    /// </summary>
    public string Unit 
    { 
        get 
        { 
            return "hour"; 
        } 
    }

    public long? MachineId { get; set; }

    public string MachineName { get; set; }

    // = Rental =
    public string PackageId { get; set; }

    public ServiceType ServiceType { get; set; }

    public string PackageName { get; set; }

    public string PackageDescription { get; set; }

    // = Client =
    public string GetMachineId
    {
        get
        {
            // The JSON is parsed again on every read, and only when MachineId is unset. For
            // example, [{"ID":7,"NAME":"gpu-01"}] yields "7". Invalid JSON makes the getter throw.
            // An empty array, or an unset MachineId with no details, falls through to
            // MachineId.ToString(), which is "" for a null long?.
            if (!MachineId.HasValue && FixedRentalDetails != null)
            {
                FixedRentalDetailsEntityData[] dataArr = JsonConvert.DeserializeObject<FixedRentalDetailsEntityData[]>(FixedRentalDetails);

                if(dataArr is not null && dataArr.Length > 0)
                {
                    return dataArr[0].ID.ToString();
                }
            }
            return MachineId.ToString();
        }
    }
    
    public string GetMachineName
    {
        get
        {
            // The fallback applies only when MachineName is null, not when it is empty; with the
            // example array above it yields "gpu-01".
            if(MachineName is null && FixedRentalDetails is not null)
            {
                FixedRentalDetailsEntityData[] dataArr = JsonConvert.DeserializeObject<FixedRentalDetailsEntityData[]>(FixedRentalDetails);
                if(dataArr is not null && dataArr.Length > 0)
                {
                    return dataArr[0].NAME.ToString();
                }
            }

            return MachineName;
        }
    }
}

/// <summary>
/// This is the element shape of the FixedRentalDetails JSON; Newtonsoft matches keys
/// case-insensitively, so "id" and "name" also bind to ID and NAME.
/// </summary>
public class FixedRentalDetailsEntityData
{
    public long? ID { get; set; }

    public string NAME { get; set; }
}
