/// <summary>
/// Holds one object value in a public field, optionally set by constructor.
/// </summary>
internal class ValueObject {
	public object val;

	public ValueObject() {
	}

	public ValueObject(object aVal) {
		val = aVal;
	}
}
