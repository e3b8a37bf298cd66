/*
 * Account figures a provider's GetStatus returns; Program prints only UserName and Max of them.
 */
namespace SolvaVo.App.FreeSMS {
    enum AccountStatisticsType {
        MaximumCountInMonth
    }

    class AccountStatistics {
        public int Max { get; set; }
        public int Used { get; set; }
        public string UserName { get; set; }
        public AccountStatisticsType ServerType { get; set; }
    }
}
