namespace alviVia {
/// <summary>
/// Contains information about segment relationship rule.
/// </summary>
internal sealed class JtN : Jqr {
    /// <summary>
    /// Rule type codes as set through n(). Codes outside 1–7 make S do nothing.
    /// </summary>
    private const int ExclusionRule = 1;
    private const int PairedRule = 2;
    private const int RequiredRule = 3;
    private const int OneOrNoneRule = 4;
    private const int ConditionalRule = 5;
    private const int ListConditionalRule = 6;
    private const int FirstThenNoneRule = 7;

    /// <summary>
    /// Each rule reports its own error code, 40–46.
    /// </summary>
    private const long PairedError = 40;
    private const long RequiredError = 41;
    private const long ExclusionError = 42;
    private const long ConditionalError = 43;
    private const long ListConditionalError = 44;
    private const long FirstThenNoneError = 45;
    private const long OneOrNoneError = 46;

    private int ruleType;
    private Joi elements = new Joi();
    /// <summary>
    /// Constructs a JtN object.
    /// </summary>
    public JtN() {
        // A new rule defaults to type 2, the paired rule.
        this.ruleType = 2;
    }
    /// <summary>
    /// Gets the type of a segment relationship rule.
    /// </summary>
    /// <returns>An integer value containing the type of a segment relationship rule.</returns>
    public int D() {
        return this.ruleType;
    }
    /// <summary>
    /// Sets the type of a segment relationship rule.
    /// </summary>
    /// <param name="value">An integer value containing the type of a segment relationship rule.</param>
    public void n(int value) {
        this.ruleType = value;
    }

    /// <summary>
    /// Gets the controlling element for a relationship rule.
    /// </summary>
    /// <returns>An string value containing the controlling element name.</returns>
    public string w() {
        // The first element added is the controlling element. Calling this with no elements fails
        // on index 0.
        return (string)elements[0];
    }
    /// <summary>
    /// Adds an element to this rule.
    /// </summary>
    /// <param name="value">A string value containing the element name to add.</param>
    public void j(string value) {
        // Values rejected by Jwq.j are not added, so they never shift element positions.
        if (!Jwq.j(value)) {
            elements.Add(value);
        }
    }
    private bool IsPresent(Jei message, string element) {
        return message.Ih(element);
    }
    /// <summary>
    /// Processes relationship rule validation against EDI message.
    /// </summary>
    /// <param name="message"> Handle of the parsed EDI message.</param>
    /// <param name="segmentPosition">Segment position (count from the begining).</param>
    /// <param name="segmentId">Segment segmentId.</param>
    /// <param name="subPosition">Sub segment position (starting from the first sub segment).</param>
    /// <param name="subPositionGlobal">Sub segment global position (starting from the first sub segment).</param>
    /// <param name="elementPosition">Element position.</param>
    /// <param name="errors">The errors collection.</param>
    public void S(Jei message, int segmentPosition, string segmentId, int subPosition, int subPositionGlobal, int elementPosition, Jgv errors) {
        // With no error collection to report into, no rule is evaluated at all.
        if (errors == null) return;
        switch (this.ruleType) {
            case PairedRule:
                ValidatePaired(message, segmentPosition, segmentId, subPosition, subPositionGlobal, elementPosition, errors);
                break;
            case RequiredRule:
                ValidateRequired(message, segmentPosition, segmentId, subPosition, subPositionGlobal, elementPosition, errors);
                break;
            case ExclusionRule:
                ValidateExclusion(message, segmentPosition, segmentId, subPosition, subPositionGlobal, elementPosition, errors);
                break;
            case ConditionalRule:
                this.ValidateConditional(message, segmentPosition, segmentId, subPosition, subPositionGlobal, elementPosition, errors);
                break;
            case ListConditionalRule:
                ValidateListConditional(message, segmentPosition, segmentId, subPosition, subPositionGlobal, elementPosition, errors);
                break;
            case OneOrNoneRule:
                ValidateOneOrNone(message, segmentPosition, segmentId, subPosition, subPositionGlobal, elementPosition, errors);
                break;
            case FirstThenNoneRule:
                ValidateFirstThenNone(message, segmentPosition, segmentId, subPosition, subPositionGlobal, elementPosition, errors);
                break;
        }
    }
    /// <summary>
    /// Generates a JSON represenation of this object.
    /// </summary>
    /// <returns>A IJSON object.</returns>
    public oJ F() {
        Joi attrs = new Joi();
        attrs.Add(JPi.P("valType", D()));
        string subjects = "";
        for (int i = 0; i < elements.Count; i++) {
            subjects += elements[i]?.ToString();
            if (i < elements.Count - 1) {
                subjects += ",";
            }
        }
        attrs.Add(JPi.X("subjects", subjects));
        return JPi.n("relVal", attrs, "");
    }
    private void ValidateOneOrNone(Jei message, int segmentPosition, string segmentId, int subPosition, int subPositionGlobal, int elementPosition, Jgv errors) {
        // NONE: no more than one of these elements is present, or none less element
        Joi found = new Joi();
        for (int i=0; i<elements.Count; i++) {
            string element = (string)elements[i];
            if (this.IsPresent(message, element)) {
                found.Add(element);
            }
        }
        // Fails only when two or more listed elements are present. Zero or one present passes.
        if (found.Count > 1) {
            string m = "One or None validation failed. Only one of the elements can be present or none should be present, but the following elements are present: ";
            for (int i=0; i<found.Count; i++) {
                if (i > 0) {
                    m += ", ";
                }
                m += (string)found[i];
            }
            errors.c(OneOrNoneError, m, segmentPosition, segmentId, "000", "8", "I12", subPosition, subPositionGlobal, elementPosition);
        }
    }
    private void ValidateFirstThenNone(Jei message, int segmentPosition, string segmentId, int subPosition, int subPositionGlobal, int elementPosition, Jgv errors) {
        // FIRST_THEN_NONE: if first element is present, then no more elements can be present
        string firstElement = this.w();
        bool hasFirstElement = this.IsPresent(message, firstElement);
        if (!hasFirstElement) {
            return;
        }
        string found = "";
        // Starts at index 1 because index 0 is the controlling element. For example, with A, B, C
        // where A and C are present, the message lists "C".
        for (int i=1; i<elements.Count; i++) {
            string element = (string)elements[i];
            if (this.IsPresent(message, element)) {
                if (found.Length > 0) {
                    found += ", ";
                }
                found += element;
            }
        }
        if (found.Length > 0) {
            string m = "First, then None validation failed. Since element " + this.w();
            m += " is present, none of these elements can be present: " + found;
            errors.c(FirstThenNoneError, m, segmentPosition, segmentId, "000", "8", "I12", subPosition, subPositionGlobal, elementPosition);
        }
    }
    private void ValidatePaired(Jei message, int segmentPosition, string segmentId, int subPosition, int subPositionGlobal, int elementPosition, Jgv errors) {
        // PAIRED TEST: if at least one of the elements specified must be present, all must be present
        bool allPresent = true;
        bool atLeastOne = false;
        string missing = "";
        for (int i=0; i<elements.Count; i++) {
            string element = (string)elements[i];
            if (this.IsPresent(message, element)) {
                atLeastOne = true;
            }
            else {
                allPresent = false;
                missing += element;
                if (i < elements.Count - 1) {
                    missing += ", ";
                }
            }
        }
        // Passes when all are present or none are. For example, A, B with only A present reports B
        // as missing.
        if (atLeastOne && !allPresent) {
            string m = "Paired rule validation failed. The following elements are missing from this container: " + missing;
            errors.c(PairedError, m, segmentPosition, segmentId, "000", "8", "1", subPosition, subPositionGlobal, elementPosition);
        }
    }
    private void ValidateRequired(Jei message, int segmentPosition, string segmentId, int subPosition, int subPositionGlobal, int elementPosition, Jgv errors) {
        // REQUIRED TEST: At least one element of the specified elements must be present
        bool atLeastOne = false;
        string listed = "";
        for (int i = 0; i < elements.Count; i++) {
            string element = (string)elements[i];
            // The list is built before the presence check. It is only reported when nothing was
            // found, and by then it holds every element.
            listed += element;
            if (i < elements.Count - 1) {
                listed += ", ";
            }
            if (this.IsPresent(message, element)) {
                atLeastOne = true;
                break;
            }
        }
        if (!atLeastOne) {
            string m = "Required rule validation failed. At least one of the following elements must be present in this container: " + listed;
            errors.c(RequiredError, m, segmentPosition, segmentId, "000", "8", "I9", subPosition, subPositionGlobal, elementPosition);
        }
    }
    private void ValidateExclusion(Jei message, int segmentPosition, string segmentId, int subPosition, int subPositionGlobal, int elementPosition, Jgv errors) {
        // EXCLUSION TEST: Only one element can be present
        bool flag = false;
        bool anotherPresent = false;
        string listed = "";
        for (int i=0; i<elements.Count; i++) {
            string element = (string)elements[i];
            listed += element;
            if (i < elements.Count - 1) {
                listed += ", ";
            }
            if (this.IsPresent(message, element)) {
                // Stops at the second element found. One present, or none, passes.
                if (flag) {
                    anotherPresent = true;
                    break;
                }
                flag = true;
            }
        }
        if (anotherPresent
                ) {
            string m = "Exclusion rule validation failed. Only one of the of the following elements can be present in this container: " + listed;
            errors.c(ExclusionError, m, segmentPosition, segmentId, "000", "8", "I12", subPosition, subPositionGlobal, elementPosition);
        }
    }
    private void ValidateConditional(Jei message, int segmentPosition, string segmentId, int subPosition, int subPositionGlobal, int elementPosition, Jgv errors) {
        // CONDITIONAL TEST: If the first element specified exists, all other elements specified must also exist
        string firstElement = this.w();
        bool hasFirstElement = this.IsPresent(message, firstElement);
        if (!hasFirstElement) {
            return;
        }
        string missed = "";
        // Every element after the first must be present. For example, with A, B, C where A and C
        // are present, B is reported.
        for (int i=1; i<elements.Count; i++) {
            string element = (string)elements[i];
            if (!this.IsPresent(message, element)) {
                missed += element;
                if (i < elements.Count - 1) {
                    missed += ", ";
                }
            }
        }
        if (missed.Length > 0) {
            string m = "Conditional rule validation failed. " + this.w();
            m += " is present, but the following elements are missing from this container: " + missed;
            errors.c(ConditionalError, m, segmentPosition, segmentId, "000", "8", "I12", subPosition, subPositionGlobal, elementPosition);
        }
    }
    private void ValidateListConditional(Jei message, int segmentPosition, string segmentId, int subPosition, int subPositionGlobal, int elementPosition, Jgv errors) {
        // LIST CONDITIONAL TEST: if the first element listed exists, at least one of the other elements
        // listed must exist
        string firstElement = this.w();
        bool flag = this.IsPresent(message, firstElement);
        if (!flag) {
            return;
        }
        int num = 0;
        string missed = "";
        for (int i=1; i<elements.Count; i++) {
            string element = (string)elements[i];
            if (this.IsPresent(message, element)) {
                num++;
            } else {
                missed += element;
                if (i < elements.Count - 1) {
                    missed += ", ";
                }
            }
        }
        // At least one element after the first must be present. For example, with A, B, C where
        // only A is present, "B, C" is reported.
        if (num < 1) {
            string m = "List Conditional rule validation failed. " + this.w();
            m += " is present, but none of the following elements could be found in this container: " + missed;
            errors.c(ListConditionalError, m, segmentPosition, segmentId, "000", "8", "I12", subPosition, subPositionGlobal, elementPosition);
        }
    }
}

}
