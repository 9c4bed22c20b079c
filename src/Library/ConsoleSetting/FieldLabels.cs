/*
 * Exposes four editable display labels (subject, matter, document name and document type) as
 * static properties backed by console settings. Each getter hands its DEFAULT_ constant to
 * ConsoleSettings.GetRegKey as the fallback argument, and each setter writes the value under its
 * own key.
 */
using System;

namespace SyneRio.Library.ConsoleSetting
{
    public class FieldLabels
    {
        public const string DEFAULT_SUBJECT = "Subject";
        public const string DEFAULT_MATTER = "Matter";
        public const string DEFAULT_DOC_NAME = "Doc Name";
        public const string DEFAULT_DOC_TYPE = "Doc Type";

        /// <summary>
        /// Setting keys, kept separate from the DEFAULT_ display texts that serve as fallbacks.
        /// </summary>
        private const string REG_SUBJECT_LABEL = "SubjectLabel";
        private const string REG_DOC_TYPE_LABEL = "DocTypeLabel";
        private const string REG_DOC_NAME_LABEL = "DocNameLabel";
        private const string REG_MATTER_LABEL = "MatterLabel";

        public static string SubjectLabel
        {
            get
            {
                // These getters have no catch, unlike the other settings readers, so a stored
                // value that is not a string makes the cast throw InvalidCastException.
                return (string)ConsoleSettings.GetRegKey(REG_SUBJECT_LABEL, DEFAULT_SUBJECT);
            }
            set
            {
                ConsoleSettings.SetRegKey(REG_SUBJECT_LABEL, value);
            }
        }
        public static string DocTypeLabel
        {
            get
            {
                return (string)ConsoleSettings.GetRegKey(REG_DOC_TYPE_LABEL, DEFAULT_DOC_TYPE);
            }
            set
            {
                ConsoleSettings.SetRegKey(REG_DOC_TYPE_LABEL, value);
            }
        }
        public static string DocNameLabel
        {
            get
            {
                return (string)ConsoleSettings.GetRegKey(REG_DOC_NAME_LABEL, DEFAULT_DOC_NAME);
            }
            set
            {
                ConsoleSettings.SetRegKey(REG_DOC_NAME_LABEL, value);
            }
        }
        public static string MatterLabel
        {
            get
            {
                return (string)ConsoleSettings.GetRegKey(REG_MATTER_LABEL, DEFAULT_MATTER);
            }
            set
            {
                ConsoleSettings.SetRegKey(REG_MATTER_LABEL, value);
            }
        }
    }
}
