/*
 * Plain data classes that hold display settings for a set of screens: a container with a screen
 * count and a list of per-screen properties. Each screen's constructor creates only the
 * collections that its numeric type code uses. Localized title, total label and card values are
 * kept per language string, and lookups for an unknown language fall back to an empty translation
 * object.
 */
using System;
using System.Collections.Generic;

namespace Torrira.Data
{
    public class ScreenSettings
    {
        /// <summary>
        /// Screens starts as an empty list so callers can add to it without a null check.
        /// </summary>
        public ScreenSettings()
        {
            this.Screens = new List<ScreenSettingProperties>();
        }
        /// <summary>
        /// Nothing here keeps this value equal to Screens.Count; it is set separately.
        /// </summary>
        public int ScreenCount { get; set; }
        public List<ScreenSettingProperties> Screens { get; set; }
    }

    public class ScreenSettingProperties
    {
        /// <summary>
        /// Chains to the type-only constructor first, so the type's collections exist before
        /// QuestionsPerRow is set.
        /// </summary>
        public ScreenSettingProperties(int type , int questionsPerRow)
            : this(type)
        {
            this.Type = type;
            this.QuestionsPerRow = questionsPerRow;
        }

        public ScreenSettingProperties(int type)
        {
            // Only codes 12, 13, 14 and 17 get a collection. For example, type 13 gets Columns
            // while ValidationGroups and CardValues stay null, and any other code leaves all three
            // null, so readers must check for null.
            switch (type)
            {
                case 12:
                    this.ValidationGroups = new List<ValidationGroupSettings>();
                    break;
                case 13:
                case 14:
                    this.Columns = new List<ColumnSettings>();
                    break;
                case 17:
                    this.CardValues = new Dictionary<string, string>();
                    break;
            }
            this.Type = type;
            // Translations is created for every type, which lets GetTranslations call ContainsKey
            // without a null check.
            this.Translations = new Dictionary<string, ScreenSettingTranslations>();
        }
        public int Type { get; set; }
        public int QuestionsPerRow { get; set; }
        public int QuestionsPerPage { get; set; }
        public bool DisplayChoicesAsListBox { get; set; }
        public int HeaderRepeatFrequency { get; set; }
        public bool ShowHeaderAsFooter { get; set; }
        public string Questions { get; set; }
        public string Title { get; set; }
        public int ValidationGroupCount { get; set; }
        public string TotalLabel { get; set; }
        public List<ValidationGroupSettings> ValidationGroups { get; set; }
        /// <summary>
        /// Neither constructor creates OpenEnd or SectionRow, so both stay null until assigned.
        /// </summary>
        public OpenEndSettings OpenEnd { get; set; }
        public SectionRowSettings SectionRow { get; set; }
        public List<ColumnSettings> Columns { get; set; }
        public string ChoicesTitle { get; set; }
        public string AnswersTitle { get; set; }
        public int UseImages { get; set; }
        public string CardWidth { get; set; }
        public string CardHeight { get; set; }
        public int ResizeImages { get; set; }
        public Dictionary<string, string> CardValues { get; set; }

        public IDictionary<string, ScreenSettingTranslations> Translations { get; set; }

        /// <summary>
        /// Returns the stored entry for an exact key match. Otherwise it returns a new empty object
        /// that is not added to the dictionary, so changes made to it are not kept.
        /// </summary>
        public ScreenSettingTranslations GetTranslations(string language)
        {
            if (this.Translations.ContainsKey(language))
                return this.Translations[language];
            else
                return new ScreenSettingTranslations();
        }
    }

    public class ValidationGroupSettings
    {
        public ValidationGroupSettings()
        {
        }
        public float ValidTotalMin { get; set; }
        public float ValidTotalMax { get; set; }
        public string ValidTotalMinRef { get; set; }
        public string ValidTotalMaxRef { get; set; }
        public string ErrorMsg { get; set; }
        public string FieldDescriptor { get; set; }
    }

    public class OpenEndSettings
    {
        public OpenEndSettings()
        {
        }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class SectionRowSettings
    {
        public SectionRowSettings()
        {
        }
        public string Color { get; set; }
    }

    public class ColumnSettings
    {
        public string Color { get; set; }
        public bool Exclusive { get; set; }
        public int Width { get; set; }
        public int HAlign { get; set; }
        public int VAlign { get; set; }

        public ColumnSettings()
        { }
    }

    public class ScreenProperty
    {
        public ScreenProperty(int index, string property, string value)
        {
            this.Index = index;
            this.Property = property;
            this.Value = value;
        }

        public int Index { get; set; }
        public string Property { get; set; }
        /// <summary>
        /// Typed as object even though the constructor takes a string; SubIndex and SubType keep
        /// their defaults of 0 and null until set after construction.
        /// </summary>
        public object Value { get; set; }
        public int SubIndex { get; set; }
        public string SubType { get; set; }
    }

    public class ScreenSettingTranslations
    {
        public ScreenSettingTranslations()
        {       
            // CardValues starts empty so the fallback from GetTranslations can be read without a
            // null check.
            CardValues = new Dictionary<string, string>();
        }

        public string Title { get; set; }
        public string TotalLabel { get; set; } 
        public Dictionary<string, string> CardValues {get;set;}  
    }
}
