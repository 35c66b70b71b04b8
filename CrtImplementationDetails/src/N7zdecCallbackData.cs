/// <summary>
/// Groups a stream ID with its read and seek delegates and the delegates that create, filter, write
/// and close entries.
/// </summary>
public class N7zdecCallbackData
{
    public int streamID;

    public ReadCallback readProc;
    public SeekCallback seekProc;

    public CreateEntryCallback createDirProc;
    public CreateEntryCallback createFileProc;
    public ShouldExtractEntryCallback shouldExtractEntryProc;
    public WriteFileCallback writeFileProc;
    public CloseFileCallback closeFileProc;
}
