using SQLite;

/// <summary>
/// One quiz question, a row of Questions.db; IsShowed is set once its answer has been shown.
/// </summary>
public struct QuestionStruct
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }
    public string Theme { get; set; }
    public int Cost { get; set; }
    public bool IsShowed { get; set; }
    public string Question { get; set; }
    public string Answer { get; set; }
}
