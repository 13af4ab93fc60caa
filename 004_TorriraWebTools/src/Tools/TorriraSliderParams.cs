/*
 * Holds the values one caller supplies for one slider render, which TorriraSlider.GetHTML writes
 * into attributes. Fields are plain storage with no checks, so nothing here keeps Min below Max or
 * StartValue inside that range.
 */
using System.Runtime.InteropServices;

namespace Torrira.WebTools.Tools
{
    [System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.AutoDual)]
    public class TorriraSliderParams : IWebToolParams
    {
        private int m_min;
        private int m_max;
        /// <summary>
        /// Written as the steps attribute; the integer fields need no encoding because they format
        /// as digits.
        /// </summary>
        private int m_steps;
        /// <summary>
        /// Becomes the slidername attribute after HTML encoding.
        /// </summary>
        private string m_name;
        private int m_startValue;
        /// <summary>
        /// ValuesDef and LabelsDef are HTML-encoded into the valuesDefinition and labelsDefinition
        /// attributes.
        /// </summary>
        private string m_valuesDef;
        private string m_labelsDef;
        /// <summary>
        /// A string rather than a bool; it is copied, encoded, into the enableDefaultValue
        /// attribute.
        /// </summary>
        private string m_enableDefaultValue;

        // properties
        public int Min
        {
            get { return m_min; }
            set { m_min = value; }
        }

        public int Max
        {
            get { return m_max; }
            set { m_max = value; }
        }

        public int Steps
        {
            get { return m_steps; }
            set { m_steps = value; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public int StartValue
        {
            get { return m_startValue; }
            set { m_startValue = value; }
        }

        public string ValuesDef
        {
            get { return m_valuesDef; }
            set { m_valuesDef = value; }
        }

        public string LabelsDef
        {
            get { return m_labelsDef; }
            set { m_labelsDef = value; }
        }

        public string EnableDefaultValue
        {
            get { return m_enableDefaultValue; }
            set { m_enableDefaultValue = value; }
        }
    }
}
