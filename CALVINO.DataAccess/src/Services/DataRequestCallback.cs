/*
 * Declares a generic callback that receives a response of type T and returns nothing.
 */
namespace CALVINO.DataAccess.Services
{
    public delegate void DataRequestCallback<T>(T response);
}
