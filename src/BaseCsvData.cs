/// <summary>
/// Base of every CSV table row. ID is the first column and the row's key in its table.
/// </summary>
public class BaseCsvData
{
    public int ID { get; set; }
}
