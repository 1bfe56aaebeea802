/*
 * Outcome flag that every response reports: success or failure.
 */
namespace Integration.WebService
{
    public enum States { Ok, NOK }
}
