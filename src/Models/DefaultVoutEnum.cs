/*
 * Default output level choice: Lower is 0 and Higher is 1.
 */
namespace LT8277.Models
{
    public enum DefaultVoutEnum
    {
        Lower,
        Higher
    }
}
