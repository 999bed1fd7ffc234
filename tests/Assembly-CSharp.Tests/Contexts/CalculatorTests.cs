/*
 * Checks the calculator popup's limits. Each typed key is capped at the maximum as it comes in,
 * while the minimum is ignored during input and applied only when OK hands both fields to the
 * state's callback.
 */
using Assets.ViewModel.Base.TDR.Popups;
using Xunit;

namespace Assembly_CSharp.Tests.Contexts
{
    public class CalculatorTests
    {
        [Fact]
        public void TypedValuesStopAtTheMaximumAndOkRaisesThemToTheMinimum()
        {
            // result is replaced only when the OK callback runs.
            var result = new CalculatorDataFields();
            var calculator = new CalculatorPopupContext();
            calculator.SetState(new CalculatorPopupContext.State
            {
                MaxValue = 999,
                MinValue = 10,
                IgnoreMinValueDuringInput = true,
                OnOkClickAction = fields => result = fields
            });

            // With no field chosen, the keys go to the X field. Typing 5, 0, 0, 0 would give 5000,
            // but the value stops at 999.
            foreach (var key in new[] { "5", "0", "0", "0" })
                calculator.OnClick(key);
            Assert.Equal("999", calculator.TargetXPos.Value);

            // Below the minimum while typing; OK lifts it.
            calculator.OnFieldClicked(CalculatorPopupContext.FieldNameY);
            calculator.OnClick("7");
            Assert.Equal("7", calculator.TargetYPos.Value);
            calculator.OnClick(CalculatorPopupContext.KeyOK);

            // X keeps its 999, and Y's 7 is raised to the minimum of 10 in the fields that OK
            // hands over.
            Assert.Equal("999", result.FirstField);
            Assert.Equal("10", result.SecondField);
        }
    }
}
