/*
 * Reads one questionnaire screen from the system database. Its QuestionnaireScreen row is loaded
 * on first access and kept; it backs FirstQuestion, LastQuestion, Type and the LabelContent id
 * that GetText looks up per language. GetSettings reads the QuestionnaireScreenProperty rows in
 * PropertyIndex, SubType, SubIndex order and grows one ScreenSettingProperties per index. It hands
 * each row to Apply, which routes it by SubType to the screen, one of its parts or a translation,
 * and writes the value through SetMember by reflection. The built settings stay cached until
 * ResetSettings, which does not clear the screen row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data
{
    /// <summary>
    /// One screen of a questionnaire (QuestionnaireScreen, numbered from 1 by ScreenId): the
    /// questions it groups, its type and its text (LabelContent). Its layout settings are rows of
    /// QuestionnaireScreenProperty read as ScreenProperty: Property names a member of the
    /// PropertyIndex-th ScreenSettingProperties, or with a SubType one of its parts: ValidationGroup
    /// or Column (the SubIndex-th), OpenEnd, SectionRow, CardValue (Property is the key), or a
    /// language code for the translated Title, TotalLabel and card values.
    /// </summary>
    [Serializable]
    public class DBQuestionnaireScreen : BaseBusinessClass
    {
        /// <summary>
        /// Together with screenId, the key used by every query of this class.
        /// </summary>
        private readonly int questionnaireId;
        private readonly int screenId;
        private DataRow screenData;
        /// <summary>
        /// Cache filled by GetSettings; null means not built yet.
        /// </summary>
        private ScreenSettings settings;

        public DBQuestionnaireScreen(int _questionnaireId, int _screenId)
        {
            this.questionnaireId = _questionnaireId;
            this.screenId = _screenId;
        }

        private DataRow ScreenData
        {
            get
            {
                if (screenData == null)
                {
                    DataTable dt = CreateSystemDbClient().ExecuteQuery("SELECT * FROM QuestionnaireScreen WHERE Questionnaire = @Questionnaire AND ScreenId = @ScreenId",
                        new VxDbParameter(VxDbType.Int, "@Questionnaire", questionnaireId), new VxDbParameter(VxDbType.Int, "@ScreenId", screenId)).Tables[0];
                    // With no matching row, a new empty row of the same schema stands in, so the
                    // getters return their defaults ("" or 0) and, being non-null, it is not
                    // queried again.
                    screenData = dt.Rows.Count > 0 ? dt.Rows[0] : dt.NewRow();
                }
                return screenData;
            }
        }

        public string FirstQuestion
        {
            get { return VxDataSetAccessor.GetFieldStringValue(ScreenData, "FirstQuestion", ""); }
        }

        public string LastQuestion
        {
            get { return VxDataSetAccessor.GetFieldStringValue(ScreenData, "LastQuestion", ""); }
        }

        public int Type
        {
            get { return VxDataSetAccessor.GetFieldIntValue(ScreenData, "ScreenType", 0); }
        }

        public string GetText(string _language)
        {
            // The label id comes from the ScreenText column, 0 when the screen row is missing.
            object text = CreateSystemDbClient().RetrieveScalar("SELECT Text FROM LabelContent WHERE Questionnaire = @Questionnaire AND Id = @Id AND Language = @Language",
                new VxDbParameter[] { new VxDbParameter(VxDbType.Int, "@Questionnaire", questionnaireId), new VxDbParameter(VxDbType.Int, "@Id", VxDataSetAccessor.GetFieldIntValue(ScreenData, "ScreenText", 0)), new VxDbParameter(VxDbType.String, "@Language", _language) });
            // Null means no label in that language and DBNull means a null Text; both give "".
            return text == null || text == DBNull.Value ? "" : text.ToString();
        }

        /// <summary>
        /// The settings, read once until ResetSettings; Title, TotalLabel and the card values are
        /// those of _language when it has them. _languages are the languages whose translations
        /// are kept.
        /// </summary>
        public ScreenSettings GetSettings(string _language, IEnumerable<string> _languages)
        {
            // The cache ignores the arguments: a later call with another language gets the first
            // call's settings until ResetSettings.
            if (settings != null)
                return settings;
            // A null list keeps only the translations of _language itself.
            List<string> languages = new List<string>(_languages ?? new string[0]);
            DataTable rows = CreateSystemDbClient().ExecuteQuery("SELECT PropertyIndex, Property, Value, SubIndex, SubType FROM QuestionnaireScreenProperty WHERE Questionnaire = @Questionnaire AND ScreenId = @ScreenId ORDER BY PropertyIndex, SubType, SubIndex",
                new VxDbParameter(VxDbType.Int, "@Questionnaire", questionnaireId), new VxDbParameter(VxDbType.Int, "@ScreenId", screenId)).Tables[0];
            ScreenSettings result = new ScreenSettings();
            foreach (DataRow row in rows.Rows)
            {
                ScreenProperty property = new ScreenProperty(VxDataSetAccessor.GetFieldIntValue(row, "PropertyIndex", 0), VxDataSetAccessor.GetFieldStringValue(row, "Property", ""), VxDataSetAccessor.GetFieldStringValue(row, "Value", ""));
                property.SubIndex = VxDataSetAccessor.GetFieldIntValue(row, "SubIndex", 0);
                property.SubType = VxDataSetAccessor.GetFieldStringValue(row, "SubType", "");
                // Pads the list so the index exists, each filler built from this screen's Type;
                // e.g. a first row with PropertyIndex 2 adds screens 0, 1 and 2.
                while (result.Screens.Count <= property.Index)
                    result.Screens.Add(new ScreenSettingProperties(Type, 1));
                Apply(result.Screens[property.Index], property, _language, languages);
            }
            // Counts the padded screens too, so it is the highest PropertyIndex plus one, and 0
            // when there are no rows.
            result.ScreenCount = result.Screens.Count;
            settings = result;
            return settings;
        }

        public void ResetSettings()
        {
            settings = null;
        }

        private static void Apply(ScreenSettingProperties _screen, ScreenProperty _property, string _language, List<string> _languages)
        {
            string value = (string)_property.Value;
            switch (_property.SubType)
            {
                case "":
                    if (_property.Property == "Type")
                    {
                        // int.Parse throws on a non-numeric value; the default settings of the new
                        // type only fill the lists the screen still lacks, so lists it already
                        // holds are kept.
                        ScreenSettingProperties typed = new ScreenSettingProperties(int.Parse(value));
                        _screen.Type = typed.Type;
                        _screen.ValidationGroups = _screen.ValidationGroups ?? typed.ValidationGroups;
                        _screen.Columns = _screen.Columns ?? typed.Columns;
                        _screen.CardValues = _screen.CardValues ?? typed.CardValues;
                    }
                    else
                        SetMember(_screen, _property.Property, value);
                    break;
                case "ValidationGroup":
                    _screen.ValidationGroups = _screen.ValidationGroups ?? new List<ValidationGroupSettings>();
                    // Pads like the screen list; e.g. SubIndex 1 on an empty list adds two groups
                    // and sets the second.
                    while (_screen.ValidationGroups.Count <= _property.SubIndex)
                        _screen.ValidationGroups.Add(new ValidationGroupSettings());
                    SetMember(_screen.ValidationGroups[_property.SubIndex], _property.Property, value);
                    break;
                case "Column":
                    _screen.Columns = _screen.Columns ?? new List<ColumnSettings>();
                    while (_screen.Columns.Count <= _property.SubIndex)
                        _screen.Columns.Add(new ColumnSettings());
                    SetMember(_screen.Columns[_property.SubIndex], _property.Property, value);
                    break;
                case "OpenEnd":
                    _screen.OpenEnd = _screen.OpenEnd ?? new OpenEndSettings();
                    SetMember(_screen.OpenEnd, _property.Property, value);
                    break;
                case "SectionRow":
                    _screen.SectionRow = _screen.SectionRow ?? new SectionRowSettings();
                    SetMember(_screen.SectionRow, _property.Property, value);
                    break;
                case "CardValue":
                    _screen.CardValues = _screen.CardValues ?? new Dictionary<string, string>();
                    // A later row with the same key overwrites the earlier value.
                    _screen.CardValues[_property.Property] = value;
                    break;
                default:
                    // A language that is neither kept nor current is dropped.
                    if (!_languages.Contains(_property.SubType) && _property.SubType != _language)
                        break;
                    ScreenSettingTranslations translations;
                    if (!_screen.Translations.TryGetValue(_property.SubType, out translations))
                        _screen.Translations[_property.SubType] = translations = new ScreenSettingTranslations();
                    // Only Title and TotalLabel are members; any other property name is taken as a
                    // card value key.
                    if (_property.Property == "Title" || _property.Property == "TotalLabel")
                        SetMember(translations, _property.Property, value);
                    else
                        translations.CardValues[_property.Property] = value;
                    // Only the current language also overrides the screen's own values.
                    if (_property.SubType != _language)
                        break;
                    if (_property.Property == "Title" || _property.Property == "TotalLabel")
                        SetMember(_screen, _property.Property, value);
                    else if (_screen.CardValues != null)
                        _screen.CardValues[_property.Property] = value;
                    break;
            }
        }

        /// <summary>
        /// Sets the named property of _target from its text; an unknown name is ignored.
        /// </summary>
        private static void SetMember(object _target, string _name, string _value)
        {
            // Looks up a public instance property by exact name, so unknown or read-only names are
            // skipped silently.
            PropertyInfo member = _target.GetType().GetProperty(_name);
            if (member == null || !member.CanWrite)
                return;
            Type type = member.PropertyType;
            // A bool is true only for "1" or "true" in any case; other types go through
            // Convert.ChangeType with the invariant culture, e.g. "1.5" to a double 1.5, and text
            // that cannot convert throws.
            object value = type == typeof(bool) ? (object)(_value == "1" || _value.Equals("true", StringComparison.OrdinalIgnoreCase))
                : Convert.ChangeType(_value, type, System.Globalization.CultureInfo.InvariantCulture);
            member.SetValue(_target, value, null);
        }
    }
}
