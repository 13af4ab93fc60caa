/*
 * Keeps two in-memory maps: company name to ID, and company ID to administrator user ID. Lookups
 * return 0 or null on a miss, and callers treat that as the signal to query the directory server
 * and then add the result.
 */
namespace Torrira.Service.IntegrationService
{
    using System.Collections.Generic;
    using System.Linq;

    public class ContextCache
    {
        private Dictionary<string, uint> contexts { get; set; }
        private Dictionary<uint, uint> administrators { get; set; }

        public ContextCache()
        {
            contexts = new Dictionary<string, uint>();
            administrators = new Dictionary<uint, uint>();
        }

        internal void Add(uint contextId, string contextName)
        {
            // Dictionary.Add throws on a duplicate name, so callers check GetId first.
            contexts.Add(contextName, contextId);
        }

        internal void AddContextAdministrator(uint contextId, uint administratorId)
        {
            administrators.Add(contextId, administratorId);
        }

        /// <summary>
        /// Returns 0 when the name is absent, because that is the default left in the out variable.
        /// </summary>
        public uint GetId(string contextName)
        {
            uint id;
            contexts.TryGetValue(contextName, out id);
            return id;
        }

        /// <summary>
        /// Linear scan over the values; returns null when no name maps to this ID.
        /// </summary>
        public string GetName(uint contextId)
        {
            return contexts.Where(context => (context.Value == contextId)).Select(context => context.Key).FirstOrDefault();
        }

        /// <summary>
        /// Returns 0 when no administrator has been stored for the context.
        /// </summary>
        public uint GetContextAdministratorId(uint contexId)
        {
            uint administratorId;
            administrators.TryGetValue(contexId, out administratorId);
            return administratorId;
        }
    }
}
