using System;

/// <summary>
/// An assessment session of one patient; it counts as finished once a repetition was saved.
/// </summary>
[Serializable]
public class Session {
    public int idSession;
    public string date;
    public int idPatient;
    public string comments;
    public bool finished;

    public Session(int idSession, string date, int idPatient, string comments, bool finished)
    {
        this.idSession = idSession;
        this.date = date;
        this.idPatient = idPatient;
        this.comments = comments;
        this.finished = finished;
    }
}
