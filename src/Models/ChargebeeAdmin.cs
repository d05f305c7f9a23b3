/*
 * Converts functionality codes between text, the JalsaLinFunctionality enum and names, and defines
 * the data shapes that carry subscription limits and current usage. GetJalsaLinFunctionality turns
 * a code string into an enum value, and GetFunctionalityName turns that value into the label in
 * its table, so chaining the two maps a code to a name. CurrentAndMaxSubscriptionUsages rows are
 * grouped per customer and store in CustomerCurrentSubscriptionUsage, which the
 * exceeded-subscriptions response returns beside a list of code and name pairs and a total count.
 * Functionality, FunctionalityUsage and Subscription hold a separate, settable form of limit and
 * usage with non-nullable numbers.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ChargebeeAdmin.Models
{
    public static class JalsaLinFunctionalityExtension
    {
        /// <summary>
        /// Enum.TryParse here is case-sensitive, so "nbprod" does not match "NBPROD". A null, empty
        /// or unmatched code falls back to NBPROD instead of throwing. A numeric string such as "3"
        /// parses to that underlying value even when no member has it.
        /// </summary>
        public static JalsaLinFunctionality GetJalsaLinFunctionality(this string functionalityCode)
        {
            return
                Enum.TryParse(functionalityCode, out JalsaLinFunctionality functionality)
                    ? functionality
                    : JalsaLinFunctionality.NBPROD;
        }

        public static string GetFunctionalityName(this JalsaLinFunctionality jalsaLinFunctionality)
        {
            // The table is built anew on every call. Labels mix identifier-style names such as
            // "NumberProducts" with spaced text such as "Max imported column count", and CONV maps
            // to its own code.
            var jalsaLinFunctionalityNameMap = new Dictionary<JalsaLinFunctionality, string>
            {
                { JalsaLinFunctionality.NBPROD, "NumberProducts" },
                { JalsaLinFunctionality.COMPAMANA, "CreaXMLCSV" },
                { JalsaLinFunctionality.MARKETMANA, "MarketplaceManagement" },
                { JalsaLinFunctionality.PRODCATEG, "ProductCategorizing" },
                { JalsaLinFunctionality.CATALOGGEN, "CatalogGeneration" },
                { JalsaLinFunctionality.STATISTIC, "Statistics" },
                { JalsaLinFunctionality.EXPORREPOR, "ReportsExportation" },
                { JalsaLinFunctionality.REFPROD, "ReferencedProducts" },
                { JalsaLinFunctionality.ACCSHARE, "AccountShare" },
                { JalsaLinFunctionality.SUPPFORUM, "SupportForum" },
                { JalsaLinFunctionality.EMAILSUPP, "EmailSupport" },
                { JalsaLinFunctionality.TELCONTACT, "TelContact" },
                { JalsaLinFunctionality.ENGAGEMENT, "Engagement" },
                { JalsaLinFunctionality.MAXEXPRESS, "ExpressionColumnMaxCount" },
                { JalsaLinFunctionality.CHAT, "ChatSupport" },
                { JalsaLinFunctionality.RULES, "Rules" },
                { JalsaLinFunctionality.AMZEURCTRY, "AmazonEuropeanCountry" },
                { JalsaLinFunctionality.CONV, "CONV" },
                { JalsaLinFunctionality.OMINV, "MarketplaceOrderInvoiceGenerationAuthorized" },
                { JalsaLinFunctionality.MAXAUTOIMP, "MaxCatalogAutoUpdateScheduleCount" },
                { JalsaLinFunctionality.MAXSTORES, "MaxStoreCount" },
                { JalsaLinFunctionality.INTER, "International store enabled" },
                { JalsaLinFunctionality.MAXIMPCOL, "Max imported column count" },
                { JalsaLinFunctionality.FTPSOURCE, "FTP Source Feed Hosting" },
                { JalsaLinFunctionality.MAXCUSCOL, "Max custom column count" },
                { JalsaLinFunctionality.CROSSMKP, "Max marketplace count cross store" },
                { JalsaLinFunctionality.MKPUBPER, "Marketplace publication period" },
                { JalsaLinFunctionality.PREMSUP, "Support Premium" },
                { JalsaLinFunctionality.ADVALERT, "Advanced alerts" }
            };

            // An enum value that has no entry in the table yields an empty string, not an
            // exception.
            return jalsaLinFunctionalityNameMap.ContainsKey(jalsaLinFunctionality)
                ? jalsaLinFunctionalityNameMap[jalsaLinFunctionality]
                : "";
        }
    }

    /// <summary>
    /// Immutable pair of an enum value and its name, both set only through the constructor.
    /// </summary>
    public class JalsaLinFunctionalityCodeAndName
    {
        public JalsaLinFunctionality Code { get; }

        public string Name { get; }

        public JalsaLinFunctionalityCodeAndName(JalsaLinFunctionality code, string name)
        {
            Code = code;
            Name = name;
        }
    }

    /// <summary>
    /// Usage of one functionality against its limit. Both numbers are nullable, so a missing count
    /// or an absent limit stays distinct from zero. Max has a private setter and is assigned only
    /// in the constructor.
    /// </summary>
    public class CurrentAndMaxSubscriptionUsages
    {
        public JalsaLinFunctionality Functionality { get; }

        public int? Current { get; }

        public int? Max { get; private set; }

        public CurrentAndMaxSubscriptionUsages(JalsaLinFunctionality functionality, int? current, int? max)
        {
            Functionality = functionality;
            Current = current;
            Max = max;
        }
    }

    public class ChargebeeSubscriptionId
    {
        public string Value { get; set; }
    }

    public class CustomerCurrentSubscriptionUsage
    {
        public Guid UserId { get; }
        public ChargebeeSubscriptionId ChargebeeSubscriptionId { get; }
        public string UserName { get; }
        public string CSM { get; }
        public string Company { get; }
        public Guid? StoreId { get; }
        public string StoreName { get; }

        public CurrentAndMaxSubscriptionUsages[] SubscriptionUsages { get; }

        /// <summary>
        /// The constructor takes csm before userName, which differs from the property order. Both
        /// are strings, so swapping them when calling positionally compiles and silently stores
        /// each value in the other's property.
        /// </summary>
        public CustomerCurrentSubscriptionUsage(Guid userId, ChargebeeSubscriptionId chargebeeSubscriptionId,
            string csm, string userName, string company, Guid? storeId, string storeName,
            CurrentAndMaxSubscriptionUsages[] subscriptionUsages)
        {
            this.UserId = userId;
            this.ChargebeeSubscriptionId = chargebeeSubscriptionId;
            this.CSM = csm;
            this.Company = company;
            this.UserName = userName;
            this.StoreId = storeId;
            this.StoreName = storeName;
            this.SubscriptionUsages = subscriptionUsages;
        }
    }

    public class Functionality
    {
        public string Code { get; set; }
        public string Label { get; set; }

        public Functionality(string code, string label)
        {
            this.Code = code;
            this.Label = label;
        }
    }

    /// <summary>
    /// Unlike CurrentAndMaxSubscriptionUsages, limit and usage are plain ints, so a caller with no
    /// value has to supply a number such as 0.
    /// </summary>
    public class FunctionalityUsage
    {
        public Functionality      Functionality { get; set; }
        public int                Limit         { get; set; }
        public int                Usage         { get; set; }

        public FunctionalityUsage(Functionality functionality, int limit, int usage)
        {
            this.Functionality = functionality;
            this.Limit         = limit;
            this.Usage         = usage;
        }
    }

    /// <summary>
    /// Every paging, ordering and flag field is nullable, so an absent value stays distinguishable
    /// from 0 or false. The customer, subscription and store filters are strings rather than Guid
    /// values.
    /// </summary>
    public class GetExceededSubscriptionsRestApiRequest
    {
        public int? PageNumber { get; set; }
        public int? PageSize { get; set; }
        public string OrderByFunctionality { get; set; }
        public bool? OrderByMax { get; set; }
        public bool? OrderByAscending { get; set; }
        public bool? FilterByFunctionalityStoreLevel { get; set; }
        public string FilterByCustomerUserId { get; set; }
        public string FilterByChargeBeeSubscriptionId { get; set; }
        public string FilterByStoreId { get; set; }
        public bool? OnlyExceeded { get; set; }

        /// <summary>
        /// Holds one flag per functionality, because the dictionary is keyed by enum value and
        /// allows each key only once.
        /// </summary>
        public Dictionary<JalsaLinFunctionality, bool> ExceededSubscriptionFilters { get; set; }
    }

    /// <summary>
    /// The JsonProperty attributes give these members camelCase names in the JSON.
    /// </summary>
    public class GetExceededSubscriptionsRestApiResponse
    {
        [JsonProperty("functionalities")]
        public JalsaLinFunctionalityCodeAndName[] Functionalities { get; set; }

        [JsonProperty("totalCount")]
        public int TotalCount { get; set; }

        [JsonProperty("subscriptionUsages")]
        public CustomerCurrentSubscriptionUsage[] SubscriptionUsages { get; set; }
    }

    /// <summary>
    /// FunctionalityUsages can only be reassigned inside the class, but the elements of the array
    /// it holds can still be changed by any code that has the array.
    /// </summary>
    public class Subscription
    {
        public string CustomerName   { get; set; }
        public string Company        { get; set; }
        public string JalsaLinCustomerId    { get; set; }
        public string ChargebeeSubscriptionId { get; set; }
        public FunctionalityUsage[] FunctionalityUsages { get; private set; }

        public Subscription(string customerName, string company, string jalsaLinCustomerId,
            string chargebeeSubscriptionId, FunctionalityUsage[] functionalityUsages)
        {
            this.CustomerName     = customerName;
            this.Company          = company;
            this.JalsaLinCustomerId = jalsaLinCustomerId;
            ChargebeeSubscriptionId = chargebeeSubscriptionId;
            this.FunctionalityUsages        = functionalityUsages;
        }
    }
}
