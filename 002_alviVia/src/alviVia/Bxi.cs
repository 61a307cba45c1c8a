/*
 * Record of a row number, five strings and four integers that is set once by the full constructor
 * and then only read. The default constructor gives zeros and empty strings.
 */
using System;

namespace alviVia {
    internal sealed class Bxi : ede {
        private int row;
        private String firstText;
        private int firstNumber;
        private String secondText;
        private String thirdText;
        private String fourthText;
        private String fifthText;
        private int secondNumber;
        private int thirdNumber;
        private int fourthNumber;

        /// <summary>
        /// Strings start empty rather than null, so the getters return empty text on a default
        /// instance.
        /// </summary>
        public Bxi() {
            row = 0;
            firstText = "";
            firstNumber = 0;
            secondText = "";
            thirdText = "";
            fourthText = "";
            fifthText = "";
            secondNumber = 0;
            thirdNumber = 0;
            fourthNumber = 0;
        }

        public Bxi(int rowValue, string firstTextValue, int firstNumberValue, string secondTextValue, string thirdTextValue, string fourthTextValue, string fifthTextValue, int secondNumberValue, int thirdNumberValue, int fourthNumberValue) {
            row = rowValue;
            firstText = firstTextValue;
            firstNumber = firstNumberValue;
            secondText = secondTextValue;
            thirdText = thirdTextValue;
            fourthText = fourthTextValue;
            fifthText = fifthTextValue;
            secondNumber = secondNumberValue;
            thirdNumber = thirdNumberValue;
            fourthNumber = fourthNumberValue;
        }
        /// <summary>
        /// Getter letters do not follow field order: w, n, C, j and M return the first to fifth
        /// texts, and S, t, u and g return the first to fourth numbers. The constructor takes them
        /// interleaved as row, text, number, four texts, then three numbers.
        /// </summary>
        public int X() { return row; }
        public String w() { return firstText; }
        public String n() { return secondText; }
        public String C() { return thirdText; }
        public String j() {return fourthText;}
        public String M() { return fifthText; }
        public int S() { return firstNumber; }
        public int t() { return secondNumber; }
        public int u() { return thirdNumber; }
        public int g() { return fourthNumber; }
    }
}
