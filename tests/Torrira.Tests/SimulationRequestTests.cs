/*
 * Reads a SimulationInfos request from XML in its own namespace through XmlSerializer, checks the
 * typed values read, then sets two values and writes it back to check which attributes come out.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using SimulationRequest.xml;
using Xunit;

namespace Torrira.Tests
{
    public class SimulationRequestTests
    {
        [Fact]
        public void SimulationRequestReadsItsXmlAndWritesBackOnlyTheValuesSet()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SimulationInfos));
            // The second code carries no Distribution attribute; it is set to 40 further down.
            SimulationInfos request = (SimulationInfos)serializer.Deserialize(new StringReader(
                "<SimulationInfos xmlns='http://tempuri.org/SimulationRequest.xsd' ProjectId='21' NbOfRecordsToSimulate='50' DelayBetweenQuestions='0.5' HasDefaultDistribution='true'>"
                + "<Variables><Variable Name='Q1' Label='Age'><Codes><Code Name='1' Label='18-34' Distribution='60' /><Code Name='2' Label='35+' /></Codes></Variable></Variables></SimulationInfos>"));

            Assert.Equal(21, request.ProjectId);
            Assert.Equal(0.5, request.DelayBetweenQuestions);
            Assert.True(request.HasDefaultDistribution);
            Assert.Equal("Age", request.Variables[0].Label);
            Assert.Equal(60, request.Variables[0].Codes[0].Distribution);
            Assert.Equal("35+", request.Variables[0].Codes[1].Label);

            request.AgentId = 7;
            request.Variables[0].Codes[1].Distribution = 40;
            StringWriter xml = new StringWriter();
            serializer.Serialize(xml, request);
            XElement written = XElement.Parse(xml.ToString());
            XNamespace ns = "http://tempuri.org/SimulationRequest.xsd";

            Assert.Equal(ns + "SimulationInfos", written.Name);
            Assert.Equal("7", (string)written.Attribute("AgentId"));
            // SimulationSeed and CreateNewRecords were never set, and the written XML leaves them
            // out instead of writing default values.
            Assert.Null(written.Attribute("SimulationSeed"));
            Assert.Null(written.Attribute("CreateNewRecords"));
            // The Distribution of 40 set on the second code is written back on that code's
            // element.
            Assert.Equal("40", (string)written.Element(ns + "Variables").Element(ns + "Variable").Element(ns + "Codes").Elements(ns + "Code").Last().Attribute("Distribution"));
        }
    }
}
