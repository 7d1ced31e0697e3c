namespace TellaDor.Services
{
    /// <summary>The trainee: ID 0 is a new student, above 0 a registered one, below 0 a guest.</summary>
    public class Student
    {
        public string ID { get; set; }
    }
}
