/*
 * Id and name pair whose ToString returns the name, so converting it to text shows the name.
 */
namespace SafetyProduct.Models
{
    public class NameModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
