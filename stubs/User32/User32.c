/*
 * Stand-in for User32.dll's SendMessage, which Linux doesn't have. Under Mono, UploadUtil's
 * [DllImport("User32.dll")] finds this library as libUser32.so. It hands the call to Mono's own
 * Windows Forms: Control.Invoke runs XplatUI.SendMessage on the thread of the window whose handle
 * it is given, and, as SendMessage does, waits until the window has handled the message. The Mono
 * runtime it calls is the one that loaded it.
 */
#include <stdint.h>
#include <mono/jit/jit.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/debug-helpers.h>
#include <mono/metadata/image.h>
#include <mono/metadata/class.h>
#include <mono/metadata/object.h>
#include <mono/metadata/reflection.h>
#include <mono/metadata/threads.h>

int SendMessage(void *hWnd, int Msg, int wParam, void *lParam)
{
    MonoObject *exc = NULL;
    MonoObject *window, *send, *ret;
    MonoImage *forms;
    MonoClass *xplat, *control, *delegate;
    MonoMethodDesc *desc;
    MonoMethod *create;
    MonoArray *args;
    intptr_t wide = wParam;
    /* The caller's own application domain, where its windows are. */
    MonoDomain *domain = mono_domain_get();

    mono_thread_attach(domain);
    forms = mono_image_loaded("System.Windows.Forms");
    if (forms == NULL)
        return 0;
    xplat = mono_class_from_name(forms, "System.Windows.Forms", "XplatUI");
    control = mono_class_from_name(forms, "System.Windows.Forms", "Control");
    window = mono_runtime_invoke(mono_class_get_method_from_name(control, "FromHandle", 1), NULL, (void *[]){ &hWnd }, &exc);
    if (exc != NULL || window == NULL)
        return 0;

    /* XplatUI.SendMessage as a delegate, for Control.Invoke to run with the message's four values. */
    delegate = mono_class_from_name(mono_get_corlib(), "System", "Delegate");
    desc = mono_method_desc_new(":CreateDelegate(Type,MethodInfo)", 0);
    create = mono_method_desc_search_in_class(desc, delegate);
    mono_method_desc_free(desc);
    send = mono_runtime_invoke(create, NULL, (void *[]){
        mono_type_get_object(domain, mono_reflection_type_from_name("System.Windows.Forms.XplatUIX11+WndProcDelegate", forms)),
        mono_method_get_object(domain, mono_class_get_method_from_name(xplat, "SendMessage", 4), NULL) }, &exc);
    if (exc != NULL)
        return 0;
    args = mono_array_new(domain, mono_get_object_class(), 4);
    mono_array_setref(args, 0, mono_value_box(domain, mono_get_intptr_class(), &hWnd));
    mono_array_setref(args, 1, mono_value_box(domain, mono_class_from_name(forms, "System.Windows.Forms", "Msg"), &Msg));
    mono_array_setref(args, 2, mono_value_box(domain, mono_get_intptr_class(), &wide));
    mono_array_setref(args, 3, mono_value_box(domain, mono_get_intptr_class(), &lParam));
    ret = mono_runtime_invoke(mono_class_get_method_from_name(control, "Invoke", 2), window, (void *[]){ send, args }, &exc);
    return (exc == NULL && ret != NULL) ? (int)*(intptr_t *)mono_object_unbox(ret) : 0;
}
