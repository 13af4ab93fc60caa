/*
 * Validates answers to questionnaire input questions against a mask string. factory turns a raw
 * mask into a validator. Masks that do not start with $ become CustomMask patterns, and $-prefixed
 * masks are matched against the MaskIdentifier table, whose entries name the class to build by
 * reflection. Each subclass overrides ValidateInput to check one format and returns an
 * InputValidationResult; kinds without an override accept any input through the base method.
 * MaskValidator only carries the prefix, display name and class name of one table entry.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;

namespace Torrira.Data.Questionnaire
{
    /// <summary>
    /// Masking class for input question.
    /// </summary>
    public class CustomMask : QuestionInputMask
    {
        public CustomMask(string mask)
            : base(mask)
        {
            // The mask length also serves as the maximum input length; other mask classes leave
            // maxLength at 0 unless it is set through MaxLength.
            maxLength = mask.Length;
        }

        public override InputValidationResult ValidateInput(string input)
        {
            string questionMask = Mask;
            string inputString = input;

            int questionMaskLength = questionMask.Length;
            int inputStringLength = inputString.Length;

            // Input longer than the mask is rejected at once. Shorter input is padded with spaces
            // so that every mask position has a character to check.
            if (inputStringLength > questionMaskLength)
            {
                return InputValidationResult.invalidcustommask;
            }
            else if (inputStringLength < questionMaskLength)
            {
                //pad the string
                StringBuilder sb = new StringBuilder(inputString);

                int n = questionMaskLength - inputStringLength;

                for (int i = 1; i <= n; i++)
                {
                    sb.Append(' ');
                }

                inputString = sb.ToString();
            }

            // Position rules: 9 needs a digit, A a letter or underscore, Z a digit, letter or
            // underscore, * accepts anything, and any other mask character must appear literally.
            // With mask 99-AA, 12-ab passes and 12/ab fails at the dash. 12-a is padded to "12-a
            // ", which fails at the last A.
            for (int x = 0; x < questionMaskLength; x++)
            {
                char maskChar = questionMask[x];
                char inputChar = inputString[x];

                if (maskChar == '9')
                {
                    if (!Char.IsDigit(inputChar))
                    {
                        return InputValidationResult.invalidcustommask;
                    }
                }
                else if (maskChar == 'A')
                {
                    // Letters are recognised as lowercase or uppercase, so a letter without case
                    // is not accepted.
                    if (!Char.IsLower(inputChar) && !Char.IsUpper(inputChar) && inputChar != '_')
                    {
                        return InputValidationResult.invalidcustommask;
                    }
                }
                else if (maskChar == 'Z')
                {
                    if (!Char.IsDigit(inputChar) && !Char.IsLower(inputChar) && !Char.IsUpper(inputChar) && inputChar != '_')
                    {
                        return InputValidationResult.invalidcustommask;
                    }
                }
                else
                {
                    // Padding spaces pass only at * positions or where the mask itself holds a
                    // space.
                    if (maskChar != '*' && inputChar != maskChar)
                    {
                        return InputValidationResult.invalidcustommask;
                    }
                }
            }

            return InputValidationResult.success;
        }
    }

    public class DateMask : QuestionInputMask
    {
        public DateMask(string mask)
            : base(mask)
        {
        }

        public override InputValidationResult ValidateInput(string input)
        {
            // Only the length is checked: 4, 6 or 8 characters of any kind pass, so abcd succeeds
            // and a 5-character input fails.
            if (input.Length == 8 || input.Length == 6 || input.Length == 4)
            {
                return InputValidationResult.success;
            }
            else
            {
                return InputValidationResult.invalidatetime;
            }
        }
    }

    public class DateTimeMask : QuestionInputMask
    {
        public DateTimeMask(string mask)
            : base(mask)
        {
        }

        public InputValidationResult validateInput(string input)
        {
            return InputValidationResult.success;
        }
    }

    public class DefaultMask : QuestionInputMask
    {
        public DefaultMask(string mask)
            : base(mask)
        {
        }
    }

    public class EmailMask : QuestionInputMask
    {
        public EmailMask(string mask)
            : base(mask)
        {
        }

        public override InputValidationResult ValidateInput(string input)
        {
            // Splits at the first @ and needs at least one character on each side: a@b passes,
            // while @b, a@ and input without @ fail.
            int atIndex = input.IndexOf("@");

            if (atIndex >= 0)
            {
                string username = input.Substring(0, atIndex);
                string domain = input.Substring(atIndex + 1);

                if (username.Length > 0 && domain.Length > 0)
                {
                    return InputValidationResult.success;
                }

                return InputValidationResult.invalidemail;
            }

            return InputValidationResult.invalidemail;
        }
    }

    public class FloatMask : QuestionInputMask
    {
        public FloatMask(string mask) : base(mask) {}

        public override InputValidationResult ValidateInput(string input)
        {

            string wholeNumberPortion = "";
            // Defaults to 0 so that input without a point still has a valid decimal part.
            string decimalPortion = "0";
            int val = 0;

            // Splits at the first point, and both parts must parse as int. 3.14 and 3 pass, .5
            // fails on the empty whole part, and 1.2.3 fails because 2.3 is not an int. A
            // fractional part beyond int's range, such as eleven digits, also fails.
            int decimalLoc = input.IndexOf(".");

            if (decimalLoc >= 0)
            {
                wholeNumberPortion = input.Substring(0, decimalLoc);
                decimalPortion = input.Substring(decimalLoc + 1);
            }
            else
            {
                wholeNumberPortion = input;
            }
            
            if (int.TryParse(wholeNumberPortion, out val) && int.TryParse(decimalPortion,out val))
            {
                return InputValidationResult.success;
            }

            return InputValidationResult.invalidfloat;
        }
    }

    public class IntegerMask : QuestionInputMask
    {
        int min, max;
        bool useBoundaries;

        public IntegerMask(string mask) : base(mask) 
        {
            useBoundaries = false;

            // The mask is split on single spaces. Exactly three parts, as in $E 1 10, enable
            // inclusive bounds taken from the second and third parts. Any other count, including
            // one changed by doubled spaces, leaves boundaries off with min and max at 0.
            string[] maskArgs = mask.Trim().Split(' ');
            if (maskArgs.Length == 3)
            {
                bool result = int.TryParse(maskArgs[1], out min);
                result = result && int.TryParse(maskArgs[2], out max);
                if (result)
                {
                    useBoundaries = true;
                }
                else
                {
                    // Both bounds are reset because min may already hold a parsed value when only
                    // max failed.
                    useBoundaries = false;
                    min = 0;
                    max = 0;
                }
            }
        }

        public int Minimum
        {
            get
            {
                return min;
            }
        }

        public int Maximum
        {
            get
            {
                return max;
            }
        }

        public bool UseBoundaries
        {
            get
            {
                return useBoundaries;
            }
        }
        
        public override InputValidationResult ValidateInput(string input)
        {
            int val=0;

            if(!int.TryParse(input, out val)) {
                return InputValidationResult.invalidinteger;
            }


            // With $E 1 10, 1 and 10 pass while 0 and 11 fail. Without bounds, any string
            // int.TryParse accepts, sign included, passes.
            if (useBoundaries)
            {
                if (val < min || val > max)
                {
                    return InputValidationResult.invalidinteger;
                }
            }

            return InputValidationResult.success;
        }

    }

    /// <summary>
    /// A class that holds all the Masks identifiers with respective masking class.
    /// </summary>
    public static class MaskIdentifier
    {
        /// <summary>
        /// Filled once by the static constructor; factory scans it in insertion order.
        /// </summary>
        private static ArrayList maskIdentifiers;

        static MaskIdentifier()
        {
            maskIdentifiers = new ArrayList();

            // Order matters because factory takes the first prefix match: $CHQ and $CH must come
            // before $C, and $DH before $D, or $DH masks would become DateMask.
            maskIdentifiers.Add(new MaskValidator("$CHQ", "CallBack", "Torrira.Data.Questionnaire.DefaultMask"));

            maskIdentifiers.Add(new MaskValidator("$CH", "CallBack", "Torrira.Data.Questionnaire.DefaultMask"));

            maskIdentifiers.Add(new MaskValidator("$DH", "DateTime", "Torrira.Data.Questionnaire.DateTimeMask"));

            maskIdentifiers.Add(new MaskValidator("$D", "Date", "Torrira.Data.Questionnaire.DateMask"));

            maskIdentifiers.Add(new MaskValidator("$@", "EMail", "Torrira.Data.Questionnaire.EmailMask"));

            maskIdentifiers.Add(new MaskValidator("$R", "Float", "Torrira.Data.Questionnaire.FloatMask"));

            maskIdentifiers.Add(new MaskValidator("$E", "Integer", "Torrira.Data.Questionnaire.IntegerMask"));

            maskIdentifiers.Add(new MaskValidator("$H", "Time", "Torrira.Data.Questionnaire.TimeMask"));

            maskIdentifiers.Add(new MaskValidator("$C", "Calendar", "Torrira.Data.Questionnaire.DefaultMask"));

            maskIdentifiers.Add(new MaskValidator("$X", "Execute", "Torrira.Data.Questionnaire.DefaultMask"));

            maskIdentifiers.Add(new MaskValidator("$I", "Image", "Torrira.Data.Questionnaire.DefaultMask"));

            maskIdentifiers.Add(new MaskValidator("$V", "Voice", "Torrira.Data.Questionnaire.DefaultMask"));

            maskIdentifiers.Add(new MaskValidator("$T", "CodeTable", "Torrira.Data.Questionnaire.DefaultMask"));

            maskIdentifiers.Add(new MaskValidator("$S", "Selection", "Torrira.Data.Questionnaire.DefaultMask"));

            maskIdentifiers.Add(new MaskValidator("$A", "Agenda", "Torrira.Data.Questionnaire.DefaultMask"));

            maskIdentifiers.Add(new MaskValidator("$Z", "CreditCard", "Torrira.Data.Questionnaire.DefaultMask"));

            maskIdentifiers.Add(new MaskValidator("$N", "TelphoneNo", "Torrira.Data.Questionnaire.DefaultMask"));

            maskIdentifiers.Add(new MaskValidator("$M", "Pronto", "Torrira.Data.Questionnaire.DefaultMask"));

            maskIdentifiers.Add(new MaskValidator("$L", "AllCasetext", "Torrira.Data.Questionnaire.DefaultMask"));

            maskIdentifiers.Add(new MaskValidator("$P", "UpperCaseFirstLetter", "Torrira.Data.Questionnaire.DefaultMask"));
        }

        public static ArrayList MaskIdentifiers
        {
            get
            {
                return maskIdentifiers;
            }
        }
    }

    /// <summary>
    /// Holds the mask identifier and respecitve class.
    /// </summary>
    public class MaskValidator
    {
        private string maskIndentifier;

        private string maskName;

        private string className;

        public MaskValidator(string _maskIndentifier, string _maskName, string _className)
        {
            maskIndentifier = _maskIndentifier;
            maskName = _maskName;
            className = _className;
        }

        public string MaskIndentifier
        {
            get { return maskIndentifier; }
        }

        public string MaskName
        {
            get { return maskName; }
        }

        public string ClassName
        {
            get { return className; }
        }
    }

    public class QuestionInputMask
    {
        /// <summary>
        /// Raw mask text, including any $ prefix and arguments; factory and the subclasses read it.
        /// </summary>
        internal string mask;

        internal int maxLength;

        public QuestionInputMask(string _mask)
        {
            mask = _mask;
        }

        private QuestionInputMask()
        {
        }

        /// <summary>
        /// Parse the mask identifier and returns the respective masking type class.
        /// </summary>
        public QuestionInputMask factory()
        {
            // An empty mask means no validation, and a mask not starting with $ is treated as a
            // literal pattern.
            if (mask.Length == 0)
            {
                return new DefaultMask(mask);
            }
            else if (mask.Substring(0, 1) != "$")
            {
                return new CustomMask(mask);
            }
            else
            {
                // The first table entry whose prefix starts the mask wins. The class is looked up
                // by its full name and built through its single-string constructor with the whole
                // mask, so IntegerMask still sees its bounds. An unknown $ prefix falls back to
                // DefaultMask.
                foreach (MaskValidator maskValidator in MaskIdentifier.MaskIdentifiers)
                {
                    if (mask.StartsWith(maskValidator.MaskIndentifier))
                    {
                        Type t = Type.GetType(maskValidator.ClassName);
                        Object[] args = { mask };

                        return (QuestionInputMask)Activator.CreateInstance(t, args);
                    }
                }

                return new DefaultMask(mask);
            }
        }

        public string Mask
        {
            get
            {
                return mask;
            }
        }


        public int MaxLength
        {
            get
            {
                return maxLength;
            }

            set
            {
                this.maxLength = value;
            }
        }

        /// <summary>
        /// Subclasses override this method, so a call through a QuestionInputMask reference,
        /// such as the result of factory(), reaches the subclass version. By default every
        /// input succeeds.
        /// </summary>
        public virtual InputValidationResult ValidateInput(string input)
        {
            return InputValidationResult.success;
        }
    }


    public class TimeMask : QuestionInputMask
    {
        public TimeMask(string mask)
            : base(mask)
        {
        }

        /// <summary>
        /// Input is assume to be HHMM where HH is 00 to 24 and MM is 00 to 59
        /// </summary>
        public override InputValidationResult ValidateInput(string input)
        {
            // Input must be exactly four characters, and each half is parsed separately: 0930
            // passes, 9:30 fails because 9: does not parse, and 2360 fails on the minute range.
            if (input.Length != 4)
                return InputValidationResult.invalidatetime;

            int hour;
            int min;
            if (!int.TryParse(input.Substring(0, 2), out hour))
                return InputValidationResult.invalidatetime;
            if (!int.TryParse(input.Substring(2, 2), out min))
                return InputValidationResult.invalidatetime;
            if (hour < 0 || hour > 24)
                return InputValidationResult.invalidatetime;
            if (min < 0 || min > 59)
                return InputValidationResult.invalidatetime;

            return InputValidationResult.success;
        }
    }
}
