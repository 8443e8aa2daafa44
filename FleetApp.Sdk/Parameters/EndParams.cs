/*
 * Values for ending a multi-user trip; MultiUserApi.EndTrip copies each field into its own
 * snake_case JSON key.
 */
namespace FleetApp.Sdk.Parameters
{
    public class EndParams
    {
        public long ModuleId { get; set; }
        public int StartTimestamp { get; set; }
        public int StopTimestamp { get; set; }
        public string Note { get; set; }
        public int? Date { get; set; }
        public int Liter { get; set; }
        public string Price { get; set; }
    }
}
