/*
 * Tag with an integer Id and a Label, whose ToString returns the Label.
 */
namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class TagModelResponseObject : ResponseObject
    {
        public int Id { get; set; }

        public string Label { get; set; }

        public override string ToString()
        {
            return Label;
        }
    }
}
