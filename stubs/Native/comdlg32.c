/*
 * Stand-in for comdlg32.dll (the Windows common dialogs): GetOpenFileName and GetSaveFileName as
 * src/FileDialogForWindows.cs calls them, on an OPENFILENAME laid out as its DialogConfig. There
 * is no window here: the dialog is answered on the text console (stubs/UnityEngine/Console), which
 * registers its answerer through SolraDorSetDialogAnswerer when it starts. The chosen path is made
 * full from the working folder, the default extension is added to a saved name without one, an
 * open dialog with OFN_FILEMUSTEXIST asks again for a missing file, and the path, its name and
 * their offsets are written into the caller's buffers as the Windows call writes them.
 * Built by stubs/Native/Native.targets as libComdlg32.dll.so, the name DllImport("Comdlg32.dll")
 * probes for.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define OFN_FILEMUSTEXIST 0x00001000

typedef struct
{
    unsigned int structSize;
    void *owner;
    void *instance;
    const char *filter;
    char *customFilter;
    unsigned int maxCustFilter;
    unsigned int filterIndex;
    char *file;
    unsigned int maxFile;
    char *fileTitle;
    unsigned int maxFileTitle;
    const char *initialDir;
    const char *title;
    unsigned int flags;
    unsigned short fileOffset;
    unsigned short fileExtension;
    const char *defExt;
    void *custData;
    void *hook;
    const char *templateName;
    void *reservedPtr;
    unsigned int reservedInt;
    unsigned int flagsEx;
} OpenFileName;

/* Shows the dialog (save: 1) with its title, filter patterns and default name, and a note (NULL or
 * why it is shown again); returns 1 with the answered path in answer, or 0 when it is cancelled. */
typedef int (*DialogAnswerer)(int save, const char *title, const char *filter, const char *defaultName,
                              const char *note, char *answer, int answerSize);

static DialogAnswerer s_answerer;

void SolraDorSetDialogAnswerer(DialogAnswerer answerer)
{
    s_answerer = answerer;
}

/* The filter's patterns ("desc\0pattern\0desc\0pattern\0\0"), joined by ';', empty ones left out. */
static void FilterPatterns(const char *filter, char *out, size_t size)
{
    out[0] = '\0';
    for (int index = 0; filter != NULL && *filter != '\0'; index++, filter += strlen(filter) + 1)
    {
        if (index % 2 == 0)
            continue;
        const char *pattern = filter;
        while (*pattern != '\0')
        {
            size_t length = strcspn(pattern, ";");
            if (length > 0 && strlen(out) + length + 2 < size)
            {
                if (out[0] != '\0')
                    strcat(out, ";");
                strncat(out, pattern, length);
            }
            pattern += length;
            if (*pattern == ';')
                pattern++;
        }
    }
}

static int ShowDialog(OpenFileName *dialog, int save)
{
    char filter[1024], answer[4096], path[8192];
    const char *note = NULL;
    char defaultName[1024] = "";
    if (dialog == NULL || dialog->file == NULL || dialog->maxFile == 0 || s_answerer == NULL)
        return 0;
    FilterPatterns(dialog->filter, filter, sizeof filter);
    if (save)
        snprintf(defaultName, sizeof defaultName, "%s", dialog->file);
    for (;;)
    {
        if (!s_answerer(save, dialog->title != NULL ? dialog->title : "", filter, defaultName, note, answer, sizeof answer))
            return 0;
        if (answer[0] == '/')
            snprintf(path, sizeof path, "%s", answer);
        else
        {
            char cwd[4096];
            if (getcwd(cwd, sizeof cwd) == NULL)
                return 0;
            snprintf(path, sizeof path, "%s/%s", cwd, answer);
        }
        const char *name = strrchr(path, '/') + 1;
        if (save && strchr(name, '.') == NULL && dialog->defExt != NULL && dialog->defExt[0] != '\0')
        {
            strncat(path, ".", sizeof path - strlen(path) - 1);
            strncat(path, dialog->defExt, sizeof path - strlen(path) - 1);
        }
        if (!save && (dialog->flags & OFN_FILEMUSTEXIST) != 0 && access(path, F_OK) != 0)
        {
            note = "file not found";
            continue;
        }
        if (strlen(path) + 1 > dialog->maxFile)
        {
            note = "path too long";
            continue;
        }
        break;
    }
    strcpy(dialog->file, path);
    const char *name = strrchr(dialog->file, '/') + 1;
    const char *extension = strrchr(name, '.');
    dialog->fileOffset = (unsigned short)(name - dialog->file);
    dialog->fileExtension = (unsigned short)(extension != NULL ? extension + 1 - dialog->file : strlen(dialog->file));
    if (dialog->fileTitle != NULL && dialog->maxFileTitle > 0)
        snprintf(dialog->fileTitle, dialog->maxFileTitle, "%s", name);
    return 1;
}

int GetOpenFileName(OpenFileName *dialog)
{
    return ShowDialog(dialog, 0);
}

int GetSaveFileName(OpenFileName *dialog)
{
    return ShowDialog(dialog, 1);
}
