/*
 * Stand-in for User32.dll's SendMessage, which Linux doesn't have. Under Mono, UploadUtil's
 * [DllImport("User32.dll")] finds this library as libUser32.so. It hands the call to Mono's own
 * Windows Forms, whose XplatUI.SendMessage delivers the message to the window whose handle it is
 * given, on that window's own thread. The Mono runtime it calls is the one that loaded it.
 */
#include <stdint.h>
#include <mono/jit/jit.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/image.h>
#include <mono/metadata/class.h>
#include <mono/metadata/object.h>
#include <mono/metadata/threads.h>

int SendMessage(void *hWnd, int Msg, int wParam, void *lParam)
{
    MonoObject *exc = NULL;
    MonoObject *ret;
    MonoImage *forms;
    MonoClass *xplat;
    MonoMethod *send;
    intptr_t wide = wParam;
    void *args[] = { &hWnd, &Msg, &wide, &lParam };

    /* The caller's own application domain, where its windows are. */
    mono_thread_attach(mono_domain_get());
    forms = mono_image_loaded("System.Windows.Forms");
    xplat = forms ? mono_class_from_name(forms, "System.Windows.Forms", "XplatUI") : NULL;
    send = xplat ? mono_class_get_method_from_name(xplat, "SendMessage", 4) : NULL;
    if (send == NULL)
        return 0;
    ret = mono_runtime_invoke(send, NULL, args, &exc);
    return (exc == NULL && ret != NULL) ? (int)*(intptr_t *)mono_object_unbox(ret) : 0;
}
