/*
 * Host interface that returns objects by id and logs out through a callback.
 */
using System;

namespace MidaVel.Interface
{
	public interface IPVInterface
	{
        object GetObject(string objectId);

        void Logout(Action<bool> Callback);
	}
}
