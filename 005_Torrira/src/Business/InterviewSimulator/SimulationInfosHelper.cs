/*
 * Converts simulation requests and their variable lists to and from XML, and edits the answer
 * percentage of each code within a variable. A request holds variables, and each variable holds
 * codes whose Distribution values are meant to sum to 100 with two decimals. GenerateRequest
 * builds a request from a project's questionnaire with even shares, and the update, clear, reset
 * and adjust methods reshape those shares in place. AjustVariableDistribution is the balancing
 * step the others rely on: it fills zero codes with the shortfall or trims codes that push the
 * total past 100. Lookups of an absent variable or code name log and throw, and every serializer
 * failure is logged and rethrown as a plain Exception that carries only the inner message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using SimulationRequest.xml;
using Torrira.Common.Logging;
using Torrira.Data;


namespace Torrira.Business.InterviewSimulator
{
    public class SimulationInfosHelper
    {

        private SimulationInfosHelper() { }

        /// <summary>
        /// Encodes the XML text to UTF-8 bytes and deserializes a full request from a memory
        /// stream; the rethrown exception keeps only the inner message, not its type or stack.
        /// </summary>
        public static SimulationRequest.xml.SimulationInfos GetRequestFromXml(string _xml)
        {

            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(SimulationRequest.xml.SimulationInfos));
                MemoryStream memStream = new MemoryStream(StringToUTF8ByteArray(_xml));
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memStream, Encoding.UTF8);
                return ser.Deserialize(memStream) as SimulationRequest.xml.SimulationInfos;
            }
            catch (Exception ex)
            {
                Exception exc = new Exception("error when deserializing simulationRequest : " + ex.Message);
                VxLogger.Instance.LogError(exc);
                throw exc;
            }

        }

        /// <summary>
        /// Serializes the request through a UTF-8 XmlTextWriter into memory, then decodes the bytes
        /// back into a string.
        /// </summary>
        public static string SimulationInfoToXml(SimulationRequest.xml.SimulationInfos _request)
        {
            try
            {
                MemoryStream memStream = new MemoryStream();
                XmlSerializer serr = new XmlSerializer(typeof(SimulationRequest.xml.SimulationInfos));
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memStream, Encoding.UTF8);
                serr.Serialize(xmlTextWriter, _request);
                string converted = UTF8ByteArrayToString(((MemoryStream)xmlTextWriter.BaseStream).ToArray());
                // Encoding.UTF8 makes the writer emit a byte-order mark, which decodes as a
                // leading character; everything before the first '<' is dropped so the string
                // starts at the XML declaration.
                if (converted[0] != '<')
                {
                    converted = converted.Substring(converted.IndexOf('<'), converted.Length - converted.IndexOf('<'));
                }
                return converted;
            }
            catch (Exception ex)
            {
                Exception exc = new Exception("error when serializing simulationRequest : " + ex.Message);
                VxLogger.Instance.LogError(exc);
                throw exc;
            }


        }

        /// <summary>
        /// Expects a bare VariableCollection root and wraps it in a Variables object, the shape
        /// that a request's Variables property takes.
        /// </summary>
        public static SimulationRequest.xml.Variables GetVariablesFromXml(string _xml)
        {

            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(VariableCollection));
                MemoryStream memStream = new MemoryStream(StringToUTF8ByteArray(_xml));
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memStream, Encoding.UTF8);
                VariableCollection vars = ser.Deserialize(memStream) as VariableCollection;
                return new Variables { VariableCollection = vars };
            }
            catch (Exception ex)
            {
                Exception exc = new Exception("error when deserializing variables : " + ex.Message);
                VxLogger.Instance.LogError(exc);
                throw exc;
            }
        }

        public static string VariablesToXml(SimulationRequest.xml.VariableCollection _request)
        {
            try
            {
                MemoryStream memStream = new MemoryStream();
                XmlSerializer serr = new XmlSerializer(typeof(VariableCollection));
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memStream, Encoding.UTF8);
                serr.Serialize(xmlTextWriter, _request);
                string converted = UTF8ByteArrayToString(memStream.ToArray());
                // Same trim of the leading byte-order-mark character as in SimulationInfoToXml.
                if (converted[0] != '<')
                {
                    converted = converted.Substring(converted.IndexOf('<'), converted.Length - converted.IndexOf('<'));
                }
                return converted;
            }
            catch (Exception ex)
            {
                Exception exc = new Exception("error when serializing variables : " + ex.Message);
                VxLogger.Instance.LogError(exc);
                throw exc;
            }
        }

        /// <summary>
        /// Serializes the codes to a string through a StringWriter; GetDataSourceForVariable reads
        /// the result back into a DataSet.
        /// </summary>
        private static string VariableCodesToXml(CodeCollection _codes)
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(CodeCollection));
                StringBuilder sb = new StringBuilder();
                StringWriter sw = new StringWriter(sb);
                ser.Serialize(sw, _codes);
                return sb.ToString();
            }
            catch (Exception ex)
            {
                Exception exc = new Exception("error when serializing codes : " + ex.Message);
                VxLogger.Instance.LogError(exc);
                throw exc;
            }
        }

        /// <summary>
        /// Sets one code's share to the new value rounded to two decimals away from zero, so 12.345
        /// becomes 12.35, and marks the request as no longer using default shares. The other codes
        /// are left untouched, so the total may differ from 100 until AjustVariableDistribution
        /// runs.
        /// </summary>
        public static void UpdateVariable(SimulationRequest.xml.SimulationInfos _request, string _variableName, string _codeName, double _newPourcentage)
        {
            Variable var = FindAndVerifyVariable(_request, _variableName);
            _newPourcentage = Math.Round(_newPourcentage, 2, MidpointRounding.AwayFromZero);
            Code cd = FindAndVerifyCode(var, _codeName);
            cd.Distribution = _newPourcentage;
            _request.HasDefaultDistribution = false;
        }

        /// <summary>
        /// Returns true when the named variable's shares had to change to reach a total of 100.
        /// </summary>
        public static bool AjustVariableDistribution(SimulationRequest.xml.SimulationInfos _request, string _variableName)
        {
            Variable var = FindAndVerifyVariable(_request, _variableName);
            return AjustVariableDistribution(var);
        }

        /// <summary>
        /// Below 100, the shortfall is split evenly over the codes currently at zero, and the last
        /// of those (or the last code if none is zero) absorbs the rounding remainder. Above 100,
        /// codes are kept in order until the running total reaches 100, the code that crosses it is
        /// cut down, and the rest are set to zero. An exact total, or a variable with no codes, is
        /// left alone and returns false.
        /// </summary>
        private static bool AjustVariableDistribution(Variable _variable)
        {
            double totalDistribution = 0;
            bool codesUpdated = false;
            List<int> zeroValueIndexes = new List<int>();
            if (_variable.Codes.CodeCollection.Count > 0)
            {
                int i = 0;
                foreach (Code codeItem in _variable.Codes.CodeCollection)
                {
                    totalDistribution += codeItem.Distribution;
                    if (codeItem.Distribution == 0)
                    {
                        zeroValueIndexes.Add(i);
                    }
                    ++i;
                }
                if (totalDistribution < 100)
                {
                    double actionedDistributeValue = 0;
                    // Example: shares 50, 0, 0, 0 leave a shortfall of 50 over three zeros, and
                    // 50/3 rounds to 16.67; since 16.67 × 3 = 50.01 overshoots, the loop steps d
                    // down to 16.66.
                    double d = Math.Round((double)(100 - totalDistribution) / (double)zeroValueIndexes.Count, 2, MidpointRounding.AwayFromZero);
                    while (d * zeroValueIndexes.Count > 100 - totalDistribution)
                    {
                        d -= 0.01;
                    }
                    foreach (int zeroIndex in zeroValueIndexes)
                    {
                        _variable.Codes.CodeCollection[zeroIndex].Distribution = d;
                        actionedDistributeValue += d;
                    }
                    totalDistribution += actionedDistributeValue;
                    // Continuing the example, the total becomes 99.98; the last zero code (16.66)
                    // is taken back out, leaving 83.32, and is then set to 100 − 83.32 = 16.68, so
                    // the shares end as 50, 16.66, 16.66, 16.68.
                    int last = -1;
                    if (zeroValueIndexes.Count > 0)
                    {
                        last = zeroValueIndexes[zeroValueIndexes.Count - 1];
                    }
                    else
                    {
                        // With no zero codes, the share loop above assigns nothing and this last
                        // code takes the whole shortfall: 33.33, 33.33, 33.33 totals 99.99, so the
                        // last code becomes 100 − 66.66 = 33.34.
                        last = _variable.Codes.CodeCollection.Count - 1;
                    }
                    totalDistribution -= _variable.Codes.CodeCollection[last].Distribution;
                    _variable.Codes.CodeCollection[last].Distribution = Math.Round(100 - totalDistribution, 2, MidpointRounding.ToEven);
                    codesUpdated = true;
                }
                else if (totalDistribution > 100)
                {
                    // Example: 60, 30, 20, 10 keeps 60 and 30 (total 90), cuts 20 down to 10 to
                    // reach 100, then sets the final 10 to zero.
                    totalDistribution = 0;
                    foreach (Code codeItem in _variable.Codes.CodeCollection)
                    {
                        if (!Equals(totalDistribution, 100d))
                        {
                            if (totalDistribution + codeItem.Distribution > 100)
                            {
                                codeItem.Distribution = Math.Round(100 - totalDistribution, 2, MidpointRounding.ToEven);
                            }
                            totalDistribution += codeItem.Distribution;
                        }
                        else
                        {
                            codeItem.Distribution = 0;
                        }
                    }
                    codesUpdated = true;
                }
            }
            return codesUpdated;
        }

        /// <summary>
        /// Rounds every code share of every variable to two decimals before balancing that
        /// variable, so the balancing arithmetic starts from two-decimal values.
        /// </summary>
        private static void AjustAllDistribution(VariableCollection _collection)
        {
            foreach (Variable var in _collection)
            {
                foreach (Code code in var.Codes.CodeCollection)
                {
                    code.Distribution = Math.Round(code.Distribution, 2, MidpointRounding.AwayFromZero);
                }
                AjustVariableDistribution(var);
            }
        }

        /// <summary>
        /// Sets every code of the named variable to zero; a later AjustVariableDistribution would
        /// then spread 100 evenly over all of them.
        /// </summary>
        public static void ClearVariableDistribution(SimulationRequest.xml.SimulationInfos _request, string _variableName)
        {
            Variable var = FindAndVerifyVariable(_request, _variableName);
            if (var != null)
            {
                foreach (Code cd in var.Codes.CodeCollection)
                {
                    cd.Distribution = 0;
                }
            }
        }

        /// <summary>
        /// Gives every code the same share rounded to two decimals and puts any rounding gap on the
        /// last code. For three codes, 100/3 rounds to 33.33, the sum is 99.99, and the last code
        /// becomes 33.33 + 0.01 = 33.34.
        /// </summary>
        public static void ResetVariableCodeDistribution(SimulationRequest.xml.SimulationInfos _request, string _variableName)
        {
            Variable var = FindAndVerifyVariable(_request, _variableName);
            double sumPourcentage = 0;
            double uniformValue = (float)100 / var.Codes.Count;
            uniformValue = Math.Round(uniformValue, 2, MidpointRounding.AwayFromZero);
            foreach (Code codeItem in var.Codes.CodeCollection)
            {
                codeItem.Distribution = uniformValue;
            }
            sumPourcentage = uniformValue * var.Codes.CodeCollection.Count;

            if (!Equals(sumPourcentage, 100d))
            {
                double d = 100 - sumPourcentage;
                d = Math.Round(uniformValue + d, 2, MidpointRounding.AwayFromZero);
                var.Codes.CodeCollection[var.Codes.CodeCollection.Count - 1].Distribution = d;
            }
        }

        /// <summary>
        /// Round-trips the variable's codes through XML into a DataSet, which yields a table of
        /// code rows.
        /// </summary>
        public static DataSet GetDataSourceForVariable(SimulationRequest.xml.SimulationInfos _request, string _variableName)
        {
            Variable var = FindAndVerifyVariable(_request, _variableName);
            StringReader reader = new StringReader(VariableCodesToXml(var.Codes.CodeCollection));
            DataSet ds = new DataSet();
            ds.ReadXml(reader);
            return ds;
        }


        /// <summary>
        /// Default request: agent 0, 100 records, 1 as the delay between questions, seed 0, no
        /// backward skips and no new records.
        /// </summary>
        public static SimulationRequest.xml.SimulationInfos GenerateRequest(string _language, int _projectId)
        {
            return GenerateRequest(_language, _projectId, 0, 100, 1, 0, false, false);
        }

        public static SimulationRequest.xml.SimulationInfos GenerateRequest(string _language, int _projectId, int _agentId, int _nbOfRecordToSimulate, double _delayBetweenQuestion, int _simulationSeed, bool _enableBackWardSkips, bool _createNewRecords)
        {
            SimulationRequest.xml.SimulationInfos simulationRequest = new SimulationRequest.xml.SimulationInfos();
            simulationRequest.ProjectId = _projectId;
            simulationRequest.AgentId = _agentId;
            simulationRequest.CreateNewRecords = _createNewRecords;
            simulationRequest.DelayBetweenQuestions = _delayBetweenQuestion;
            simulationRequest.EnableBackwardSkips = _enableBackWardSkips;
            simulationRequest.NamingService = "";
            simulationRequest.NbOfRecordsToSimulate = _nbOfRecordToSimulate;
            simulationRequest.SimulationSeed = _simulationSeed;
            simulationRequest.WorkingDirectory = "";
            // A freshly generated request is flagged as using default shares; UpdateVariable
            // clears this flag.
            simulationRequest.HasDefaultDistribution = true;
            // Only questions that have choices become variables.
            foreach (DBQuestion qstn in QuestionnaireManager.GetQuestionnaireForProject(_projectId).QuestionList)
            {
                if (qstn.ChoiceCount > 0)
                {
                    SimulationRequest.xml.Variable var = new SimulationRequest.xml.Variable();
                    var.Name = qstn.Alias;
                    var.Label = qstn.DisplayLabel;
                    int ct = qstn.ChoiceCount;
                    DataTable choices = qstn.GetChoices(_language);
                    // Choices whose code is "$$" are left out of both the share count and the
                    // generated codes.
                    DataRow[] forced = choices.Select("Code = '$$'");
                    if (forced != null && forced.Length != 0)
                    {
                        ct -= forced.Length;
                    }
                    // Even share rounded to two decimals: three codes get 33.33 each, and
                    // AjustVariableDistribution below then raises the last one to 33.34.
                    double distri = Math.Round((double)100 / ct, 2, MidpointRounding.AwayFromZero);
                    foreach (DataRow row in choices.Rows)
                    {
                        if (row["Code"].ToString() != "$$")
                        {
                            Code code = new Code();
                            // The code name and label are taken by position from the first two
                            // columns of the choice row.
                            code.Name = row[0] as string;
                            code.Label = row[1] as string;
                            code.Distribution = distri;
                            var.Codes.Add(code);
                        }
                    }
                    simulationRequest.Variables.Add(var);
                    AjustVariableDistribution(var);
                }
            }
            return simulationRequest;
        }

        public static SimulationRequest.xml.SimulationInfos GenerateRequestFromVariablesXml(string _variablesXml)
        {
            // The resulting request carries only variables; its other settings keep the type's
            // defaults.
            return new SimulationRequest.xml.SimulationInfos { Variables = GetVariablesFromXml(_variablesXml) };
        }

        public static SimulationRequest.xml.SimulationInfos GenerateRequestFromXml(string _Xml)
        {
            return GetRequestFromXml(_Xml);
        }

        /// <summary>
        /// Names are compared exactly and case-sensitively, and the first variable with that name
        /// is returned.
        /// </summary>
        private static SimulationRequest.xml.Variable FindVariable(SimulationRequest.xml.SimulationInfos _request, string _variableName)
        {
            foreach (Variable var in _request.Variables.VariableCollection)
            {
                if (var.Name == _variableName)
                {
                    return var;
                }
            }
            return null;
        }

        /// <summary>
        /// Every public editing method goes through here, so an unknown variable name surfaces as a
        /// logged Exception rather than as a null.
        /// </summary>
        private static Variable FindAndVerifyVariable(SimulationRequest.xml.SimulationInfos _request, string _variableName)
        {
            Variable var = FindVariable(_request, _variableName);
            if (var == null)
            {
                Exception exc = new Exception(String.Format("Variable not found :{0}", _variableName));
                VxLogger.Instance.LogError(exc);
                throw exc;
            }
            return var;
        }

        private static Code FindCode(SimulationRequest.xml.Variable _variable, string _codeName)
        {
            foreach (Code cd in _variable.Codes.CodeCollection)
            {
                if (cd.Name == _codeName)
                {
                    return cd;
                }

            }
            return null;
        }

        /// <summary>
        /// Codes follow the same exact-match rule; the thrown message names both the code and the
        /// variable.
        /// </summary>
        private static Code FindAndVerifyCode(SimulationRequest.xml.Variable _variable, string _codeName)
        {
            Code cd = FindCode(_variable, _codeName);
            if (cd == null)
            {
                Exception exc = new Exception(String.Format("Code not found :{0} in {1}", _codeName, _variable.Name));
                VxLogger.Instance.LogError(exc);
                throw exc;
            }
            return cd;
        }

        /// <summary>
        /// GetString keeps a leading byte-order mark as a character, which is why the serializers
        /// trim everything before the first '&lt;'.
        /// </summary>
        private static string UTF8ByteArrayToString(byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters);
            return constructedString;
        }

        /// <summary>
        /// GetBytes writes no byte-order mark, so the bytes begin at the string's first character.
        /// </summary>
        private static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }
    }
}
