/*
 * Checks that QuestionInputMask.factory() turns a mask identifier into the matching mask subclass,
 * and that each mask's ValidateInput accepts one sample answer and rejects another with its own
 * result code.
 */
using Torrira.Data.Questionnaire;
using Xunit;

namespace Torrira.Tests
{
    public class AnswerMaskTests
    {
        [Fact]
        public void MaskFromItsIdentifierValidatesTheAnswer()
        {
            // "$E 1 10" gives an IntegerMask bounded by 1 and 10: 7 lies inside and passes, while
            // 11 lies above the upper bound and fails as an invalid integer.
            IntegerMask integer = (IntegerMask)new QuestionInputMask("$E 1 10").factory();
            Assert.Equal(InputValidationResult.success, integer.ValidateInput("7"));
            Assert.Equal(InputValidationResult.invalidinteger, integer.ValidateInput("11"));
            // The mask's own check also runs when it is called as the QuestionInputMask that factory() gives.
            QuestionInputMask mask = new QuestionInputMask("$E 1 10").factory();
            Assert.Equal(InputValidationResult.invalidinteger, mask.ValidateInput("11"));

            // A mask without a leading $ becomes a CustomMask read character by character: "12-ab"
            // passes, and "1a-ab", with a letter where the mask has 9, fails.
            CustomMask custom = (CustomMask)new QuestionInputMask("99-AA").factory();
            Assert.Equal(InputValidationResult.success, custom.ValidateInput("12-ab"));
            Assert.Equal(InputValidationResult.invalidcustommask, custom.ValidateInput("1a-ab"));

            TimeMask time = (TimeMask)new QuestionInputMask("$H").factory();
            Assert.Equal(InputValidationResult.success, time.ValidateInput("2359"));
            // 2359 passes and 2360 fails, so the last two digits are checked against a range and
            // not only for being digits.
            Assert.Equal(InputValidationResult.invalidatetime, time.ValidateInput("2360"));

            FloatMask number = (FloatMask)new QuestionInputMask("$R.2").factory();
            Assert.Equal(InputValidationResult.success, number.ValidateInput("3.14"));
            // "3." passes the digit checks but still fails, since a point must be followed by at
            // least one digit.
            Assert.Equal(InputValidationResult.invalidfloat, number.ValidateInput("3."));

            // The longer identifiers are tried first: $CHQ is a call-back, $DH a date and time.
            Assert.IsType<DefaultMask>(new QuestionInputMask("$CHQ").factory());
            Assert.IsType<DateTimeMask>(new QuestionInputMask("$DH").factory());
        }
    }
}
