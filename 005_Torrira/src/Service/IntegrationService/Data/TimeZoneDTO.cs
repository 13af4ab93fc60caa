/*
 * Carries one TimeZones row: id, English display name and gmtbias.
 */
namespace Torrira.Service.IntegrationService.Data
{
    public class TimeZoneDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public double UTCOffset { get; set; }
    }
}
