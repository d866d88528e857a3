namespace MigrationUI.Actions.Analyzers
{
    /// <summary>
    /// Define an out method.
    /// </summary>
    /// <typeparam name="T">Out parameter type</typeparam>
    /// <param name="variable">The out variable</param>
    public delegate void OutAction<T>(out T variable);
}
