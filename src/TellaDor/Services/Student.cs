/*
 * Data class holding a student's ID as a freely settable string.
 */
namespace TellaDor.Services
{
    public class Student
    {
        public string ID { get; set; }
    }
}
