/// <summary>
/// Holds a name set once at construction and an enabled flag that starts false and changes only
/// through SetEnabled; both are exposed through read-only properties.
/// </summary>
internal class NamedState {

    private string name;
    private bool isEnabled;

    public NamedState(string name) {
        this.name = name;
        this.isEnabled = false;
    }

    ~NamedState() {
        this.Release();
    }

    private void Release() {}

    public string Name {
        get {
            return this.name;
        }
    }

    public bool IsEnabled {
        get {
            return this.isEnabled;
        }
    }

    public void SetEnabled(bool enabled) {
        this.isEnabled = enabled;
    }
}
