/// <summary>
/// Holds two separate text values with plain get/set access and no validation; both start as null.
/// </summary>
internal class TextPair {
    private string firstValue;

    private string secondValue;

    public string FirstValue {
        get {
            return firstValue;
        }
        set {
            firstValue = value;
        }
    }

    public string SecondValue {
        get {
            return secondValue;
        }
        set {
            secondValue = value;
        }
    }

    public TextPair() {
    }
}
