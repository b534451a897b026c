/*
 * Platform service that downloads and installs an update, reporting through AsyncMsg.
 */
using com.zenrerio.app.Data;
using com.zenrerio.app.Helper;

namespace com.zenrerio.app.Interface
{
    public interface IinstallApkClass
    {
        void start(AsyncMsg am, UpdateInfo update);
    }
}
