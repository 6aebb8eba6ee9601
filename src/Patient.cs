using System;

/// <summary>
/// A patient row; the birthdate is kept as "dd/MM/yyyy" and the gender as the form's dropdown index
/// (0 unset, 1 male, 2 female).
/// </summary>
[Serializable]
public class Patient {
    public int idPatient;
    public string name;
    public string birthdate;
    public int gender;
    public string pathology;
    public int height;
    public int weight;
    public string description;
    public bool active;

    public Patient(int idPatient, string name, string birthdate, int gender, string pathology, int height, int weight, string description, bool active)
        : this(name, birthdate, gender, pathology, height, weight, description, active)
    {
        this.idPatient = idPatient;
    }

    public Patient(string name, string birthdate, int gender, string pathology, int height, int weight, string description, bool active)
    {
        this.name = name;
        this.birthdate = birthdate;
        this.gender = gender;
        this.pathology = pathology;
        this.height = height;
        this.weight = weight;
        this.description = description;
        this.active = active;
    }
}
