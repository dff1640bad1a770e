/* Outils communs aux remplaçants des DLL Windows (stubs/) : chemins Windows,
   lecture et écriture de lignes, index de clés de longueur fixe. */
#ifndef NATIF_H
#define NATIF_H

#ifndef _POSIX_C_SOURCE
#define _POSIX_C_SOURCE 200809L
#endif
#include <stdio.h>
#include <stddef.h>

/* Les outils ne sont pas exportés par les bibliothèques. */
#define NATIF_INTERNE __attribute__((visibility("hidden")))

/* Lignes d'un fichier texte, sans la fin de ligne (LF ou CRLF). */
typedef struct {
    char **l;
    size_t *lg;
    size_t n;
} natif_lignes;

/* Concatène a et b (résultat alloué). */
NATIF_INTERNE char *natif_joindre(const char *a, const char *b);
/* Ouvre un fichier désigné par un chemin Windows : '\' devient '/', et si le nom
   exact n'existe pas, une variante du nom (casse différente) est cherchée dans son dossier. */
NATIF_INTERNE FILE *natif_ouvrir(const char *chemin, const char *mode);
/* Lit toutes les lignes d'un fichier (sans la marque UTF-8 initiale éventuelle) ;
   0 si réussi, -1 sinon. */
NATIF_INTERNE int natif_lire_lignes(const char *chemin, natif_lignes *ls);
NATIF_INTERNE void natif_liberer_lignes(natif_lignes *ls);
/* Écrit lg caractères de s suivis de CRLF. */
NATIF_INTERNE void natif_ecrire(FILE *f, const char *s, size_t lg);

/* Index (table de hachage) de clés de lg caractères, associées à un entier.
   Les clés pointent dans les lignes de l'appelant et ne sont pas copiées. */
typedef struct {
    const char **cle;
    size_t *val;
    size_t taille;
    size_t lg;
} natif_index;

/* Prépare un index pouvant contenir n clés ; 0 si réussi. */
NATIF_INTERNE int natif_index_creer(natif_index *ix, size_t n, size_t lg);
/* Renvoie la valeur associée à cle. Si nouveau est non NULL, la clé absente est
   ajoutée (*nouveau vaut alors 1, sinon 0) ; sinon une clé absente donne NULL. */
NATIF_INTERNE size_t *natif_index_chercher(natif_index *ix, const char *cle, int *nouveau);
NATIF_INTERNE void natif_index_liberer(natif_index *ix);

/* API ini de kernel32 (kernel32.c), reprise par librapss.c. */
long WritePrivateProfileString(const char *section, const char *key, const char *val,
                               const char *filePath);
int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *retVal, int size, const char *filePath);

#endif
