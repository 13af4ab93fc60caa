/*
 * Holds a constant schema namespace URI for SimulationRequest XML documents.
 */
namespace SimulationRequest.xml
{
    public struct Declarations
    {
        public const string SchemaVersion =
            @"http://tempuri.org/SimulationRequest.xsd";
    }
}
