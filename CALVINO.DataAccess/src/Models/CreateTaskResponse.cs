/*
 * Wraps a new task's ID as the EntityID of ICreateEntityResponse.
 */
using System;

namespace CALVINO.DataAccess.Models
{
    public class CreateTaskResponse : ICreateEntityResponse
    {
        public CreateTaskResponse(Guid taskID)
        {
            EntityID = taskID;
        }

        public Guid EntityID { get; set; }
    }
}
