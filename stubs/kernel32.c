/* Remplaçant des fonctions ini de kernel32.dll : GetPrivateProfileString et
   WritePrivateProfileString, sur des fichiers "[section]" / "clé=valeur". */
#include "natif.h"

#include <stdlib.h>
#include <string.h>
#include <strings.h>

static const char *saute_blancs(const char *s)
{
    while (*s == ' ' || *s == '\t')
        s++;
    return s;
}

/* Longueur de [s, s+n) sans les blancs de fin. */
static size_t sans_blancs_fin(const char *s, size_t n)
{
    while (n > 0 && (s[n - 1] == ' ' || s[n - 1] == '\t'))
        n--;
    return n;
}

/* Nom [nom, nom+n) égal à s sans tenir compte de la casse. */
static int meme_nom(const char *nom, size_t n, const char *s)
{
    return strlen(s) == n && strncasecmp(nom, s, n) == 0;
}

/* Ligne "[section]" : renvoie 1 et le nom (sans blancs autour). */
static int entete(const char *ligne, const char **nom, size_t *n)
{
    const char *p = saute_blancs(ligne), *q;
    if (*p != '[' || (q = strchr(p, ']')) == NULL)
        return 0;
    *nom = saute_blancs(p + 1);
    *n = *nom < q ? sans_blancs_fin(*nom, (size_t)(q - *nom)) : 0;
    return 1;
}

/* Ligne "clé=valeur" : renvoie 1, le nom de la clé et la valeur (sans blancs autour). */
static int cle_valeur(const char *ligne, const char **nom, size_t *n,
                      const char **val, size_t *nv)
{
    const char *eg = strchr(ligne, '=');
    if (!eg)
        return 0;
    *nom = saute_blancs(ligne);
    *n = *nom < eg ? sans_blancs_fin(*nom, (size_t)(eg - *nom)) : 0;
    *val = saute_blancs(eg + 1);
    *nv = sans_blancs_fin(*val, strlen(*val));
    return 1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *retVal, int size, const char *filePath)
{
    const char *val = def ? def : "";
    size_t nv = strlen(val);
    natif_lignes ls = {0};
    if (section && key && natif_lire_lignes(filePath, &ls) == 0) {
        int dedans = 0;
        for (size_t i = 0; i < ls.n; i++) {
            const char *nom, *v;
            size_t n, lv;
            if (entete(ls.l[i], &nom, &n))
                dedans = meme_nom(nom, n, section);
            else if (dedans && cle_valeur(ls.l[i], &nom, &n, &v, &lv) && meme_nom(nom, n, key)) {
                val = v;
                nv = lv;
                break;
            }
        }
    }
    if (!retVal || size <= 0) {
        natif_liberer_lignes(&ls);
        return 0;
    }
    if (nv > (size_t)size - 1)
        nv = (size_t)size - 1;
    memcpy(retVal, val, nv);
    retVal[nv] = '\0';
    natif_liberer_lignes(&ls);
    return (int)nv;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val,
                               const char *filePath)
{
    if (!section || !key)
        return 0;
    if (!val)
        val = "";
    natif_lignes ls;
    natif_lire_lignes(filePath, &ls); /* fichier absent : il sera créé */

    /* isec : ligne de la section ; icle : ligne de la clé ; ins : insertion de la clé
       (après la dernière ligne non vide de la section). n signifie « absent ». */
    size_t n = ls.n, isec = n, icle = n, ins = n;
    for (size_t i = 0; i < n; i++) {
        const char *nom, *v;
        size_t lnom, lv;
        if (entete(ls.l[i], &nom, &lnom)) {
            if (isec < n)
                break;
            if (meme_nom(nom, lnom, section)) {
                isec = i;
                ins = i + 1;
            }
        } else if (isec < n) {
            if (cle_valeur(ls.l[i], &nom, &lnom, &v, &lv) && meme_nom(nom, lnom, key)) {
                icle = i;
                break;
            }
            if (*saute_blancs(ls.l[i]))
                ins = i + 1;
        }
    }

    FILE *f = natif_ouvrir(filePath, "wb");
    if (!f) {
        natif_liberer_lignes(&ls);
        return 0;
    }
    for (size_t i = 0; i < n; i++) {
        if (i == icle)
            fprintf(f, "%s=%s\r\n", key, val);
        else
            natif_ecrire(f, ls.l[i], ls.lg[i]);
        if (isec < n && icle == n && i + 1 == ins)
            fprintf(f, "%s=%s\r\n", key, val);
    }
    if (isec == n)
        fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, val);
    natif_liberer_lignes(&ls);
    return fclose(f) == 0;
}
